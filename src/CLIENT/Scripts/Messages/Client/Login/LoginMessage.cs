namespace Client.Login
{
    // [Login][loginType+1][platform+1] username 1E password 1E buildId 1E steamId [00] (1E = BaseMessage.FieldSeparator)
    public class LoginMessage : BaseMessage
    {
        public LoginMessage(string username, string password, LoginType loginType, Platform platform, int buildId, string steamId)
            : base(MessageType.Login, Bytes((int)loginType, (int)platform), username, password, buildId.ToString(), steamId)
        {
        }
    }
}
