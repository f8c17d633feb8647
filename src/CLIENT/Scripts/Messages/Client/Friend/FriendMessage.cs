namespace Client.Friend
{
    // [FriendMessage] username 1E message [00] (1E = BaseMessage.FieldSeparator)
    public class FriendMessage : BaseMessage
    {
        public FriendMessage(string username, string message)
            : base(MessageType.FriendMessage, username, message)
        {
        }
    }
}
