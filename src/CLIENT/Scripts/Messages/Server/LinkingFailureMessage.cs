// [type][reason+1]
using System;

namespace Server
{
    public class LinkingFailureMessage : BaseMessage
    {
        public readonly LinkingFailure Reason;

        public LinkingFailureMessage(byte[] data) : base(data)
        {
            try
            {
                // The wire byte is the enum value plus one, so byte 1 gives value 0; if index 1 is
                // missing, the throw is handed to ThrowNetworkMessageFormatException.
                Reason = (LinkingFailure)(data[1] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
