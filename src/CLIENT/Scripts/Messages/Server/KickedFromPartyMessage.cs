// [type]
namespace Server
{
    public class KickedFromPartyMessage : BaseMessage
    {
        /// <summary>
        /// Only the type byte is meaningful; no payload is parsed.
        /// </summary>
        public KickedFromPartyMessage(byte[] data) : base(data) { }
    }
}
