/*
 * Reads two bytes, each sent plus one: a spy type kept as a plain int, then a position; bytes 2
 * and 5 give Type 1 and Position 4.
 */
using System;

namespace Server
{
    // [type][spyType+1][position+1]
    public class SpyNightAbilityMessage : BaseMessage
    {
        public readonly int Type;
        public readonly int Position;

        public SpyNightAbilityMessage(byte[] data) : base(data)
        {
            try
            {
                Type = data[1] - 1;
                Position = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
