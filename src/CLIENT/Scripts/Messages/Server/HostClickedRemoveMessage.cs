// [type][index+1]
using System;

namespace Server
{
    public class HostClickedRemoveMessage : BaseMessage
    {
        public readonly int Index;

        public HostClickedRemoveMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 1 minus one gives a zero-based index, so a byte of 1 selects index 0.
                Index = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
