/*
 * Reads a death report: the dead player's position and role, a lynch flag, and one value per cause
 * that follows.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][position+1][role+1][wasLynched 1|2][killer+1]... (one byte per cause of death)
    public class WhoDiedAndHowMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int Role;
        public readonly bool WasLynched;
        public readonly List<int> How = new List<int>();

        public WhoDiedAndHowMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                Role = data[2] - 1;
                WasLynched = GetBoolValue(data[3]);
                // Each byte from index 4 to the end becomes one entry; [type,5,9,2,3,7] gives
                // position 4, role 8 and How [2, 6], and a four-byte message leaves How empty.
                for (int i = 4; i < data.Length; ++i)
                {
                    How.Add(data[i] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
