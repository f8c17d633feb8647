/*
 * No payload; the type byte alone carries the accept.
 */
namespace Client.Home
{
    // [RankedQueueAccept][00]
    public class RankedQueueAcceptMessage : BaseMessage
    {
        public RankedQueueAcceptMessage() : base(MessageType.RankedQueueAccept)
        {
        }
    }
}
