// [type]
namespace Server
{
    public class AcceptRankedPopupMessage : BaseMessage
    {
        /// <summary>
        /// Has no fields; nothing is read beyond what the base constructor takes.
        /// </summary>
        public AcceptRankedPopupMessage(byte[] data) : base(data) { }
    }
}
