// [type][position+1]
using System;

namespace Server
{
    public class AssignNewHostMessage : BaseMessage
    {
        public readonly int NewHostPosition;

        public AssignNewHostMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 1 minus one gives the new host's position, so byte 1 becomes position 0; a
                // one-byte message is reported as a parse error.
                NewHostPosition = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
