/*
 * Sends only the account id, as decimal text; no username follows it.
 */
namespace Client.Friend
{
    // [FriendDecline] accountId [00]
    public class FriendDeclineMessage : BaseMessage
    {
        public FriendDeclineMessage(int accountId) : base(MessageType.FriendDecline, accountId.ToString())
        {
        }
    }
}
