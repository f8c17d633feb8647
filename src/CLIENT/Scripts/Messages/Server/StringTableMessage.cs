// [type][id as decimal text]
using System;

namespace Server
{
    public class StringTableMessage : BaseMessage
    {
        public readonly int StringTableId;

        public StringTableMessage(byte[] data) : base(data)
        {
            try
            {
                // The id is decimal text after the type byte, with no plus-one offset; '250' gives
                // 250, and non-numeric or overflowing text reaches the catch.
                StringTableId = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
