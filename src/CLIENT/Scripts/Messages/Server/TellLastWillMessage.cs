/*
 * Reads a position sent plus one, a flag through GetBoolValue, and the will text from index 3. The
 * text is read whatever the flag says, so WillText is set even when HasLastWill is false.
 */
using System;

namespace Server
{
    // [type][position+1][hasLastWill 1|2][will text]
    public class TellLastWillMessage : BaseMessage
    {
        public readonly int Position;
        public readonly bool HasLastWill;
        public readonly string WillText;

        public TellLastWillMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                HasLastWill = GetBoolValue(data[2]);
                WillText = BytesToString(data, 3);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
