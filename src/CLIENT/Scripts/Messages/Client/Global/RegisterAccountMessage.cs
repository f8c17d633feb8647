namespace Client.Global
{
    // [RegisterAccount] username 1E password 1E email 1E referer [00], or for a Steam/Facebook account
    // [RegisterAccount] username 1E password 1E email 1E referer 1E platform 1E platformId 1E platformToken [00]
    // (1E = BaseMessage.FieldSeparator; platform as decimal text, 1 = Steam, 2 = Facebook)
    public class RegisterAccountMessage : BaseMessage
    {
        public enum PlatformType
        {
            Steam = 1,
            Facebook = 2
        }

        public RegisterAccountMessage(string username, string password, string email, string referer)
            : base(MessageType.RegisterAccount, username, password, email, referer)
        {
        }

        public RegisterAccountMessage(string username, string password, string email, string referer, string platformId, string platformToken, PlatformType platform)
            : base(MessageType.RegisterAccount, username, password, email, referer, ((int)platform).ToString(), platformId, platformToken)
        {
        }
    }
}
