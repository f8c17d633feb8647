// [type]
namespace Server
{
    /// <summary>
    /// Adds no fields; its whole meaning is its message type.
    /// </summary>
    public class UserJoinTooFastMessage : BaseMessage
    {
        public UserJoinTooFastMessage(byte[] data) : base(data) { }
    }
}
