/*
 * Reads a zero-based position from the byte at index 1, sent plus one, then decodes the name text
 * from index 2; byte 4 then 'ann' gives Position 3 and PlayerName ann.
 */
using System;

namespace Server
{
    // [type][position+1][name]
    public class NamesAndPositionsMessage : BaseMessage
    {
        public readonly int Position;
        public readonly string PlayerName;

        public NamesAndPositionsMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                PlayerName = BytesToString(data, 2);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
