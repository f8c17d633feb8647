/*
 * Sends the requested name as the single UTF-8 text field.
 */
namespace Client.Game
{
    // [RequestName] name [00]
    public class RequestNameMessage : BaseMessage
    {
        public RequestNameMessage(string name) : base(MessageType.RequestName, name)
        {
        }
    }
}
