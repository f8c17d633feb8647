/*
 * Reads a server message whose second byte, minus one, is cast to a TrapStatus.
 */
using System;

namespace Server
{
    // [type][status+1]
    public class TrapperTrapReadyMessage : BaseMessage
    {
        public readonly TrapStatus Status;

        public TrapperTrapReadyMessage(byte[] data) : base(data)
        {
            try
            {
                // The enum cast checks no range, so any byte gives some TrapStatus value,
                // including -1 for byte 0.
                Status = (TrapStatus)(data[1] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
