/*
 * Sends the new username as the single UTF-8 text field.
 */
namespace Client.Home
{
    // [NameChange] username [00]
    public class NameChangeMessage : BaseMessage
    {
        public NameChangeMessage(string username) : base(MessageType.NameChange, username)
        {
        }
    }
}
