// [type][votesNeeded+1]
using System;

namespace Server
{
    public class VotedRepickHostMessage : BaseMessage
    {
        public readonly int VotesNeeded;

        public VotedRepickHostMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 3 gives 2 votes still needed, a byte of 1 gives zero, and a one-byte
                // message throws into the catch.
                VotesNeeded = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
