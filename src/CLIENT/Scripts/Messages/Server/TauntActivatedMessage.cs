/*
 * Reads a position and a sub-target, each one byte sent plus one, then the taunt id as decimal
 * text from index 3; bytes 4 and 1 then '25' give Position 3, SubTarget 0 and TauntId 25.
 */
using System;

namespace Server
{
    // [type][position+1][subTarget+1][tauntId in decimal text]
    public class TauntActivatedMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int SubTarget;
        public readonly int TauntId;

        public TauntActivatedMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                SubTarget = data[2] - 1;
                TauntId = int.Parse(BytesToString(data, 3));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
