/*
 * Notice without payload; nothing is parsed beyond the type.
 */
namespace Server
{
    // [type]
    public class OneDayBeforeStalemateMessage : BaseMessage
    {
        public OneDayBeforeStalemateMessage(byte[] data) : base(data)
        {
        }
    }
}
