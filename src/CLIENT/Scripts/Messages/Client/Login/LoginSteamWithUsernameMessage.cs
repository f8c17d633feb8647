/*
 * Like LoginSteamWithIDAndAuthTicket, except that username and password follow the steamId text
 * instead of a ticket; enum values travel as bytes plus one, so LoginType.SteamUsernamePassword
 * (3) goes as 4.
 */
namespace Client.Login
{
    // [LoginSteamWithUsername][loginType+1][platform+1] steamId 1E username 1E password 1E buildId [00] (1E = BaseMessage.FieldSeparator)
    public class LoginSteamWithUsernameMessage : BaseMessage
    {
        public LoginSteamWithUsernameMessage(ulong steamId, string username, string password, LoginType loginType, Platform platform, int buildId)
            : base(MessageType.LoginSteamWithUsername, Bytes((int)loginType, (int)platform), steamId.ToString(), username, password, buildId.ToString())
        {
        }
    }
}
