// [type][text...]
using System;

namespace Server
{
    public class SystemMessage : BaseMessage
    {
        public readonly string Message;

        public SystemMessage(byte[] data) : base(data)
        {
            try
            {
                // The whole payload is text starting right after the type byte; no position or
                // code is read first.
                Message = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
