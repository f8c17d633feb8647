/*
 * Reads two enum codes, each sent plus one, with the attack at index 1 and the defense at index 2;
 * bytes 2 and 1 give enum values 1 and 0.
 */
using System;

namespace Server
{
    // [type][attack+1][defense+1]
    public class PirateDuelOutcomeMessage : BaseMessage
    {
        public readonly PirateDuelAttack Attack;
        public readonly PirateDuelDefense Defense;

        public PirateDuelOutcomeMessage(byte[] data) : base(data)
        {
            try
            {
                Attack = (PirateDuelAttack)(data[1] - 1);
                Defense = (PirateDuelDefense)(data[2] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
