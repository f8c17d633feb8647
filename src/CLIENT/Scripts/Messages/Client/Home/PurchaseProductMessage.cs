/*
 * The product id is already text and is sent as given; the quantity goes as decimal text, so 3 is
 * "3".
 */
namespace Client.Home
{
    // [PurchaseProduct] productId 1E quantity [00] (1E = BaseMessage.FieldSeparator)
    public class PurchaseProductMessage : BaseMessage
    {
        public PurchaseProductMessage(string productId, int quantity)
            : base(MessageType.PurchaseProduct, productId, quantity.ToString())
        {
        }
    }
}
