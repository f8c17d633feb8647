/*
 * Takes all bytes after the type as UTF-8 text; a lone type byte yields an empty string.
 */
using System;

namespace Server
{
    // [type][text]
    public class IdentifyMessage : BaseMessage
    {
        public readonly string Message;

        public IdentifyMessage(byte[] data) : base(data)
        {
            try
            {
                Message = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
