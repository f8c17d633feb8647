/*
 * Two enum bytes come before the text; the 64-bit steamId goes as decimal text because one byte
 * holds only small numbers, and buildId goes the same way.
 */
namespace Client.Login
{
    // [LoginSteamWithIDAndAuthTicket][loginType+1][platform+1] steamId 1E ticket 1E buildId [00] (1E = BaseMessage.FieldSeparator)
    public class LoginSteamWithIDAndAuthTicket : BaseMessage
    {
        public LoginSteamWithIDAndAuthTicket(ulong steamId, string ticket, LoginType loginType, Platform platform, int buildId)
            : base(MessageType.LoginSteamWithIDAndAuthTicket, Bytes((int)loginType, (int)platform), steamId.ToString(), ticket, buildId.ToString())
        {
        }
    }
}
