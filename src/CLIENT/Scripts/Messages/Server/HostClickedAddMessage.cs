// [type][roleId+1]
using System;

namespace Server
{
    public class HostClickedAddMessage : BaseMessage
    {
        public readonly int RoleId;

        public HostClickedAddMessage(byte[] data) : base(data)
        {
            try
            {
                // The role id arrives plus one, so byte 1 gives role 0; without a second byte a
                // parse error follows.
                RoleId = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
