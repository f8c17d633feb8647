/*
 * Reads one position byte sent plus one, so byte 7 gives Position 6; a frame without it fails as a
 * format error.
 */
using System;

namespace Server
{
    // [type][position+1]
    public class TrackerNightAbilityMessage : BaseMessage
    {
        public readonly int Position;

        public TrackerNightAbilityMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
