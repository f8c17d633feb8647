/*
 * Reads a player position, sent 1 greater, and a youngest flag (1 = false, 2 = true) from the two
 * bytes after the type byte. [type][4][2] gives position 3, youngest.
 */
using System;

namespace Server
{
    // [type][position+1][isYoungest 1|2]
    public class AddVampireMessage : BaseMessage
    {
        public readonly int Position;
        public readonly bool IsYoungest;

        public AddVampireMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                IsYoungest = GetBoolValue(data[2]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
