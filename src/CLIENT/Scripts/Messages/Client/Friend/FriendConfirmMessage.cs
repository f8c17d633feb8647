/*
 * Sends the account id as decimal text, then the username: id 42 goes as "42".
 */
namespace Client.Friend
{
    // [FriendConfirm] accountId 1E username [00] (1E = BaseMessage.FieldSeparator)
    public class FriendConfirmMessage : BaseMessage
    {
        public FriendConfirmMessage(int accountId, string username)
            : base(MessageType.FriendConfirm, accountId.ToString(), username)
        {
        }
    }
}
