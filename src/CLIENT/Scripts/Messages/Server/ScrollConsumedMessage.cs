// [type][scrollId as decimal text]
using System;

namespace Server
{
    public class ScrollConsumedMessage : BaseMessage
    {
        public readonly int ScrollId;

        public ScrollConsumedMessage(byte[] data) : base(data)
        {
            try
            {
                // Decimal text, not a single byte, carries the id, so no plus-one offset applies;
                // '17' gives 17, and non-numeric text reaches the catch.
                ScrollId = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
