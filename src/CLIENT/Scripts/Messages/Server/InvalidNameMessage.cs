/*
 * Reads one reason code from byte 1, sent one higher, so a byte of 3 gives reason 2.
 */
using System;

namespace Server
{
    // [type][reason+1]
    public class InvalidNameMessage : BaseMessage
    {
        public readonly int Reason;

        public InvalidNameMessage(byte[] data) : base(data)
        {
            try
            {
                Reason = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
