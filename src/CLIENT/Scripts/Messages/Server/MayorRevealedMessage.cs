/*
 * Subtracts one from the byte after the type to get a zero-based position; byte 8 gives 7, and a
 * missing byte gives a format error.
 */
using System;

namespace Server
{
    // [type][position+1]
    public class MayorRevealedMessage : BaseMessage
    {
        public readonly int Position;

        public MayorRevealedMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
