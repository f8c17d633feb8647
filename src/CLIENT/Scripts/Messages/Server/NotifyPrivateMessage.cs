/*
 * Reads two positions, each sent plus one: the sender at index 1 and the recipient at index 2, so
 * bytes 3 and 6 give FromPosition 2 and ToPosition 5.
 */
using System;

namespace Server
{
    // [type][from+1][to+1]
    public class NotifyPrivateMessage : BaseMessage
    {
        public readonly int FromPosition;
        public readonly int ToPosition;

        public NotifyPrivateMessage(byte[] data) : base(data)
        {
            try
            {
                FromPosition = data[1] - 1;
                ToPosition = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
