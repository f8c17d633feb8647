// [type][spamType+1]
using System;

namespace Server
{
    public class DoNotSpamMessage : BaseMessage
    {
        public readonly int SpamType;

        public DoNotSpamMessage(byte[] data) : base(data)
        {
            try
            {
                // The spam type arrives one higher, so byte 1 gives type 0; a missing byte is
                // reported as a parse error.
                SpamType = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
