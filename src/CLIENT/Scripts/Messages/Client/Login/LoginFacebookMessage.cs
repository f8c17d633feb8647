/*
 * Two bytes, loginType then platform, come before three text fields; buildId goes as decimal text,
 * so build 120 is "120", and a null token becomes empty text.
 */
namespace Client.Login
{
    // [LoginFacebook][loginType+1][platform+1] facebookId 1E token 1E buildId [00] (1E = BaseMessage.FieldSeparator)
    public class LoginFacebookMessage : BaseMessage
    {
        public LoginFacebookMessage(string facebookId, string token, LoginType loginType, Platform platform, int buildId)
            : base(MessageType.LoginFacebook, Bytes((int)loginType, (int)platform), facebookId, token, buildId.ToString())
        {
        }
    }
}
