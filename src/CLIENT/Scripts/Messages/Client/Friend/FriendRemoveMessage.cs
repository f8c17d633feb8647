/*
 * Sends the account id as decimal text before the username, in FriendConfirmMessage's field order.
 */
namespace Client.Friend
{
    // [FriendRemove] accountId 1E username [00] (1E = BaseMessage.FieldSeparator)
    public class FriendRemoveMessage : BaseMessage
    {
        public FriendRemoveMessage(int accountId, string username)
            : base(MessageType.FriendRemove, accountId.ToString(), username)
        {
        }
    }
}
