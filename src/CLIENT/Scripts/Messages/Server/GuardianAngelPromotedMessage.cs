/*
 * A type-byte-only message; the base constructor reads nothing else.
 */
namespace Server
{
    // [type]
    public class GuardianAngelPromotedMessage : BaseMessage
    {
        public GuardianAngelPromotedMessage(byte[] data) : base(data)
        {
        }
    }
}
