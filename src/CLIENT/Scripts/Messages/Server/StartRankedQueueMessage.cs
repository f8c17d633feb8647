// [type][isRequeue: 1 false, 2 true][seconds until the queue, decimal text]
using System;

namespace Server
{
    public class StartRankedQueueMessage : BaseMessage
    {
        public readonly int IsRequeue;
        public readonly int SecondsUntilQueue;

        public StartRankedQueueMessage(byte[] data) : base(data)
        {
            try
            {
                // The flag is kept as an int, 1 for true and 0 for false, rather than as a bool.
                IsRequeue = GetBoolValue(data[1]) ? 1 : 0;
                // Seconds follow as decimal text from index 2, so '30' gives 30 with no offset.
                SecondsUntilQueue = Int32.Parse(BytesToString(data, 2));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
