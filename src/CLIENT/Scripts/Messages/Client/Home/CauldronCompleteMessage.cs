/*
 * No payload; it serializes to two bytes, the type byte and 0x00.
 */
namespace Client.Home
{
    // [CauldronComplete][00]
    public class CauldronCompleteMessage : BaseMessage
    {
        public CauldronCompleteMessage() : base(MessageType.CauldronComplete)
        {
        }
    }
}
