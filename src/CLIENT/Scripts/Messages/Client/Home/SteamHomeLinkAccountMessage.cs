/*
 * Sends only the ticket, as text; unlike SteamLinkAccount, no username or password goes with it.
 */
namespace Client.Home
{
    // [SteamHomeLinkAccount] steamAuthTicket [00]
    public class SteamHomeLinkAccountMessage : BaseMessage
    {
        public SteamHomeLinkAccountMessage(string steamAuthTicket)
            : base(MessageType.SteamHomeLinkAccount, steamAuthTicket)
        {
        }
    }
}
