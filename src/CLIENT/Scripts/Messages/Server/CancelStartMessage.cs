// [type]
namespace Server
{
    public class CancelStartMessage : BaseMessage
    {
        /// <summary>
        /// Only the type byte is used; any later bytes stay only in RawData.
        /// </summary>
        public CancelStartMessage(byte[] data) : base(data) { }
    }
}
