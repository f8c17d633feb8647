/*
 * Reads a server message carrying one role id, stored on the wire as the id plus one.
 */
using System;

namespace Server
{
    // [type][role+1]
    public class TrapperNightAbilityMessage : BaseMessage
    {
        public readonly int RoleId;

        public TrapperNightAbilityMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 5 yields role 4; a one-byte message makes this index throw into the catch.
                RoleId = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
