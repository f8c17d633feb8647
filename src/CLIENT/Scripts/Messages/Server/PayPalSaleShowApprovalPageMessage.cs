/*
 * No payload; the constructor only forwards the array to BaseMessage.
 */
namespace Server
{
    // [type]
    public class PayPalSaleShowApprovalPageMessage : BaseMessage
    {
        public PayPalSaleShowApprovalPageMessage(byte[] data) : base(data)
        {
        }
    }
}
