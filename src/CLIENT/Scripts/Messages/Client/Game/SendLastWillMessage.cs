/*
 * Sends the will as one text field; null becomes empty text.
 */
namespace Client.Game
{
    // [SendLastWill] will [00]
    public class SendLastWillMessage : BaseMessage
    {
        public SendLastWillMessage(string will) : base(MessageType.SendLastWill, will)
        {
        }
    }
}
