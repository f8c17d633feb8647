// [type]
namespace Server
{
    public class EnableShopButtonsMessage : BaseMessage
    {
        /// <summary>
        /// Only the type byte matters; nothing is parsed from the payload.
        /// </summary>
        public EnableShopButtonsMessage(byte[] data) : base(data) { }
    }
}
