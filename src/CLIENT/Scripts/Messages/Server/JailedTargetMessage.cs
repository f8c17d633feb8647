/*
 * Reads a position from byte 1 minus one and a 1|2 flag from byte 2, where only 2 is true; fewer
 * than three bytes fail parsing.
 */
using System;

namespace Server
{
    // [type][position+1][hasKilledTown 1|2]
    public class JailedTargetMessage : BaseMessage
    {
        public readonly int Position;
        public readonly bool HasKilledTown;

        public JailedTargetMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                HasKilledTown = GetBoolValue(data[2]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
