/*
 * No payload; the type byte alone asks to leave the queue.
 */
namespace Client.Home
{
    // [RankedQueueLeave][00]
    public class RankedQueueLeaveMessage : BaseMessage
    {
        public RankedQueueLeaveMessage() : base(MessageType.RankedQueueLeave)
        {
        }
    }
}
