namespace Client.Login
{
    // [SteamLinkAccount] username 1E password 1E steamAuthTicket [00] (1E = BaseMessage.FieldSeparator)
    public class SteamLinkAccount : BaseMessage
    {
        public SteamLinkAccount(string username, string password, string steamAuthTicket)
            : base(MessageType.SteamLinkAccount, username, password, steamAuthTicket)
        {
        }
    }
}
