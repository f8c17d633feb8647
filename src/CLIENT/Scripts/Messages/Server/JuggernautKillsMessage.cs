/*
 * Reads a kill count from byte 1 minus one, so a byte of 1 means zero kills.
 */
using System;

namespace Server
{
    // [type][kills+1]
    public class JuggernautKillsMessage : BaseMessage
    {
        public readonly int Kills;

        public JuggernautKillsMessage(byte[] data) : base(data)
        {
            try
            {
                Kills = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
