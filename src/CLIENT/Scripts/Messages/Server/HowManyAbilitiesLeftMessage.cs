/*
 * Reads a count from byte 1 minus one, so a byte of 1 means zero abilities and 4 means three.
 */
using System;

namespace Server
{
    // [type][abilityCount+1]
    public class HowManyAbilitiesLeftMessage : BaseMessage
    {
        public readonly int AbilityCount;

        public HowManyAbilitiesLeftMessage(byte[] data) : base(data)
        {
            try
            {
                AbilityCount = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
