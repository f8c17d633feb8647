// Stand-in for the game server's registration and Steam linking. A name no account has is registered
// (RegistrationResult Success; a Steam or Facebook account is also told SuccessfulAccountCreationOrLinking,
// after which the client logs in through that platform); a taken name is refused with NameTaken, which
// the client shows as GUI_ERROR_REG_3. Linking succeeds with an existing account's name and password,
// else fails with WrongAccount (GUI_ERROR_STEAM_LINKING_1).
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const byte RegistrationSuccess = 0, NameTaken = 3; // RegistrationStatus
        private const byte WrongAccount = 1; // LinkingFailure

        /// [RegisterAccount] username 1E password 1E email 1E referer [1E platform 1E platformId 1E platformToken]
        private void Register(byte[] message)
        {
            string[] texts = Texts(message, 1);
            if (!server_.Register(texts[0], texts[1]))
            {
                Send(ServerMessage.RegistrationResult, (byte)(NameTaken + 1));
                return;
            }
            Send(ServerMessage.RegistrationResult, (byte)(RegistrationSuccess + 1));
            if (texts.Length > 4)
            {
                Send(ServerMessage.SuccessfulAccountCreationOrLinking);
            }
        }

        /// [SteamLinkAccount] username 1E password 1E steamAuthTicket
        private void LinkSteamAccount(byte[] message)
        {
            string[] texts = Texts(message, 1);
            if (!server_.CheckPassword(texts[0], texts[1], false))
            {
                Send(ServerMessage.LinkingFailure, (byte)(WrongAccount + 1));
                return;
            }
            Send(ServerMessage.SuccessfulAccountCreationOrLinking);
        }
    }
}
