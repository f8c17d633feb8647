// [type]
namespace Server
{
    /// <summary>
    /// Declares no fields; the type byte is the entire message.
    /// </summary>
    public class MobilePlayAdMessage : BaseMessage
    {
        public MobilePlayAdMessage(byte[] data) : base(data) { }
    }
}
