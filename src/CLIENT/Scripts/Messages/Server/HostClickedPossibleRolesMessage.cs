// [type][roleId+1]
using System;

namespace Server
{
    public class HostClickedPossibleRolesMessage : BaseMessage
    {
        public readonly int selected;

        public HostClickedPossibleRolesMessage(byte[] data) : base(data)
        {
            try
            {
                // The selected role id is byte 1 minus one, so a byte of 0 gives -1; a missing
                // byte is rewrapped.
                selected = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
