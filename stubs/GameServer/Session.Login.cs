// Stand-in for the game server's login: a name with a non-empty password is accepted and gets its
// account's data (Account.cs), then the home page; an empty password, or one that is not the account's (the one it
// registered with, or of its first login), is refused.
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const byte No = 1, Yes = 2;
        private const byte InvalidUsernamePassword = 3; // LoginStatus

        public string Username;
        public int AccountId;

        /// [Login][loginType+1][platform+1] username 1E password 1E buildId 1E steamId
        private void Login(byte[] message)
        {
            string[] texts = Texts(message, 3);
            if (texts.Length < 2 || texts[1].Length == 0 || !server_.CheckPassword(texts[0], texts[1], true))
            {
                Send(ServerMessage.LoginResult, (byte)(InvalidUsernamePassword + 1));
                return;
            }
            Username = texts[0];
            AccountId = server_.AccountId(Username);

            Account account = Data;
            Send(ServerMessage.UserInformation, string.Format("{0},{1},{2},{3}", AccountId, account.TownPoints, account.MeritPoints, Username));
            Send(ServerMessage.SettingsInformation, server_.SettingsOf(AccountId));
            // character, house, background, pet, lobby icon, death animation, three empty scroll slots, in-game name
            Send(ServerMessage.SelectionSettings, account.Selections);
            Send(ServerMessage.UserStatistics, "0,0,0,0,0,0");
            SendAccountFlags(account);
            Send(ServerMessage.ServerFlags, No, No);
            // Classic, Custom, Ranked, All Any (+1)
            Send(ServerMessage.ActiveGameModes, 2, 3, 7, 11);
            // mode, practice games, career W/L/D/leaves/high, season, offseason, placements, season W/L/D/leaves/high/rating
            Send(ServerMessage.RankedInfo, "6,0,0,0,0,0,0,1,0,10,0,0,0,0,0,0");
            Send(ServerMessage.RankedInfo, "12,0,0,0,0,0,0,1,0,10,0,0,0,0,0,0");
            Send(ServerMessage.LastBonusWinTime, "0");
            Send(ServerMessage.CurrencyMultiplier, "1,1");
            SendInventory(account);
            Send(ServerMessage.TicketsOwned);
            Send(ServerMessage.EarnedAchievements, string.Join(",", account.Achievements));
            Send(ServerMessage.CauldronStatus, account.Cauldron.Status(new string[0]));
            Send(ServerMessage.ReferralCodes);
            Send(ServerMessage.ActiveSpecialEvents);
            SendFriends();
            Send(ServerMessage.LoadHomePage);
        }

        private void SendAccountFlags(Account account)
        {
            // owns web premium, coven, steam, mobile premium; restricted; trial
            Send(ServerMessage.AccountFlags, No, No, No, No, account.Restricted ? Yes : No, No);
        }
    }
}
