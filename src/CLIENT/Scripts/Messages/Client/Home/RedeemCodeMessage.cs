/*
 * Sends the code as typed, as the single text field.
 */
namespace Client.Home
{
    // [RedeemCode] code [00]
    public class RedeemCodeMessage : BaseMessage
    {
        public RedeemCodeMessage(string code) : base(MessageType.RedeemCode, code)
        {
        }
    }
}
