// [type]
namespace Server
{
    /// <summary>
    /// Declares nothing of its own; the type byte alone carries the meaning.
    /// </summary>
    public class LeaveRankedQueueMessage : BaseMessage
    {
        public LeaveRankedQueueMessage(byte[] data) : base(data) { }
    }
}
