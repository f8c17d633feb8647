/*
 * Reads a player position and a role id from bytes 1 and 2; the server sends each value one
 * higher, so bytes 4 and 7 give position 3 and role 6.
 */
using System;

namespace Server
{
    // [type][position+1][role+1]
    public class AmnesiacConvertedToMafiaOrWitchMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int RoleId;

        public AmnesiacConvertedToMafiaOrWitchMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                RoleId = data[2] - 1;
            }
            catch (Exception e)
            {
                // A message shorter than three bytes ends up here as a
                // NetworkMessageParseException naming this class.
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
