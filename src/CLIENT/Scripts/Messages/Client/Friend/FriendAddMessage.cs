/*
 * Sends a username as the only text field, UTF-8 encoded.
 */
namespace Client.Friend
{
    // [FriendAdd] username [00]
    public class FriendAddMessage : BaseMessage
    {
        public FriendAddMessage(string username) : base(MessageType.FriendAdd, username)
        {
        }
    }
}
