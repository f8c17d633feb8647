/*
 * A server message carrying nothing beyond its type byte.
 */
namespace Server
{
    // [type]
    public class VampireHunterPromotedMessage : BaseMessage
    {
        public VampireHunterPromotedMessage(byte[] data) : base(data)
        {
        }
    }
}
