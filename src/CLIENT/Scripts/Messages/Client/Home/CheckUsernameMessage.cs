/*
 * Sends the username to check as the single UTF-8 text field.
 */
namespace Client.Home
{
    // [CheckUsername] username [00]
    public class CheckUsernameMessage : BaseMessage
    {
        public CheckUsernameMessage(string username) : base(MessageType.CheckUsername, username)
        {
        }
    }
}
