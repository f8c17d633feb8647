// [type]
namespace Server
{
    /// <summary>
    /// Adds no fields; it is told apart by its message type alone.
    /// </summary>
    public class YouArePartyHostMessage : BaseMessage
    {
        public YouArePartyHostMessage(byte[] data) : base(data) { }
    }
}
