/*
 * Nothing is read beyond the type byte, which the base stores.
 */
namespace Server
{
    // [type]
    public class BroughtBackToLifeMessage : BaseMessage
    {
        public BroughtBackToLifeMessage(byte[] data) : base(data)
        {
        }
    }
}
