/*
 * Reads a position byte sent plus one, then the will text from index 2; byte 2 followed by text
 * gives Position 1 and that text as Will.
 */
using System;

namespace Server
{
    // [type][position+1][will text]
    public class TellJanitorTargetsWillMessage : BaseMessage
    {
        public readonly int Position;
        public readonly string Will;

        public TellJanitorTargetsWillMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                Will = BytesToString(data, 2);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
