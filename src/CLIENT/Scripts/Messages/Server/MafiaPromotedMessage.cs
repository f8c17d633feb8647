/*
 * Has no payload, so it declares no fields and parses nothing.
 */
namespace Server
{
    // [type]
    public class MafiaPromotedMessage : BaseMessage
    {
        public MafiaPromotedMessage(byte[] data) : base(data)
        {
        }
    }
}
