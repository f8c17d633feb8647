/*
 * No payload; it serializes to two bytes, type and closing zero.
 */
namespace Client.Home
{
    // [RequestCodes][00]
    public class RequestCodesMessage : BaseMessage
    {
        public RequestCodesMessage() : base(MessageType.RequestCodes)
        {
        }
    }
}
