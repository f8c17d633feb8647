/*
 * The one position byte comes straight before the text, so no separator sits between them.
 */
namespace Client.Game
{
    // [PrivateMessage][position+1] message [00]
    public class PrivateMessage : BaseMessage
    {
        public PrivateMessage(int position, string message)
            : base(MessageType.PrivateMessage, Bytes(position), message)
        {
        }
    }
}
