/*
 * Reads the new role as one byte sent plus one, so byte 5 gives Role 4; a missing byte is a format
 * error.
 */
using System;

namespace Server
{
    // [type][role+1]
    public class TellTownAmnesiacChangedRoleMessage : BaseMessage
    {
        public readonly int Role;

        public TellTownAmnesiacChangedRoleMessage(byte[] data) : base(data)
        {
            try
            {
                Role = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
