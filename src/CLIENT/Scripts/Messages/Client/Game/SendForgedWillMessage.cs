/*
 * Sends the forged will as one text field; null becomes empty text.
 */
namespace Client.Game
{
    // [SendForgedWill] will [00]
    public class SendForgedWillMessage : BaseMessage
    {
        public SendForgedWillMessage(string will) : base(MessageType.SendForgedWill, will)
        {
        }
    }
}
