/*
 * Holds no data; the message type alone carries its meaning.
 */
namespace Server
{
    // [type]
    public class VampirePromotedMessage : BaseMessage
    {
        public VampirePromotedMessage(byte[] data) : base(data)
        {
        }
    }
}
