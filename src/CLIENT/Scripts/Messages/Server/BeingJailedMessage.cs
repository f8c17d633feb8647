/*
 * Carries no fields; the base constructor records only the type byte.
 */
namespace Server
{
    // [type]
    public class BeingJailedMessage : BaseMessage
    {
        public BeingJailedMessage(byte[] data) : base(data)
        {
        }
    }
}
