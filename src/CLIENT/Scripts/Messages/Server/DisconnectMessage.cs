// [type][reason+1] (0: no reason)
using System;

namespace Server
{
    public class DisconnectMessage : BaseMessage
    {
        public readonly int Reason;

        public DisconnectMessage(byte[] data) : base(data)
        {
            try
            {
                // The reason byte minus one; a byte of 0 gives -1, and a one-byte message throws a
                // parse error.
                Reason = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
