/*
 * Reads position, sub-target and result, each a byte sent plus one, then the taunt id as decimal
 * text from index 4; bytes 3, 1, 2 then '9' give 2, 0, 1 and TauntId 9.
 */
using System;

namespace Server
{
    // [type][position+1][subTarget+1][result+1][tauntId in decimal text]
    public class TauntResultMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int SubTarget;
        public readonly int Result;
        public readonly int TauntId;

        public TauntResultMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                SubTarget = data[2] - 1;
                Result = data[3] - 1;
                TauntId = int.Parse(BytesToString(data, 4));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
