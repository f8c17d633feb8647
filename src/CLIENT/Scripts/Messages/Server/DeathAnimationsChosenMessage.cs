/*
 * Reads (position, animation) byte pairs after the type byte into a dictionary keyed by position;
 * each byte is one higher, so bytes 2,4 map position 1 to animation 3.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type]([position+1][deathAnimation+1])... one pair per player
    public class DeathAnimationsChosenMessage : BaseMessage
    {
        public readonly Dictionary<int, int> DeathAnimations = new Dictionary<int, int>();

        public DeathAnimationsChosenMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; i += 2)
                {
                    // An odd payload length or a repeated position throws and is reported as a
                    // parse error.
                    DeathAnimations.Add(data[i] - 1, data[i + 1] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
