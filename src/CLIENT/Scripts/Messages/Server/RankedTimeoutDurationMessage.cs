// [type][seconds as decimal text]
using System;

namespace Server
{
    public class RankedTimeoutDurationMessage : BaseMessage
    {
        public readonly int Duration;

        public RankedTimeoutDurationMessage(byte[] data) : base(data)
        {
            try
            {
                // The duration arrives as decimal text, not as a byte, so there is no plus-one
                // offset; '600' gives 600, and unparsable text reaches the catch.
                Duration = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
