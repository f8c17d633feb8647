// [type]
namespace Server
{
    public class HostClickedStartMessage : BaseMessage
    {
        /// <summary>
        /// Nothing follows the type byte that this class reads.
        /// </summary>
        public HostClickedStartMessage(byte[] data) : base(data) { }
    }
}
