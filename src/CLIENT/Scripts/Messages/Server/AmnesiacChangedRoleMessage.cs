/*
 * Reads the new role id and, when a third byte is present, a target position, both sent 1 greater.
 * [type][6][4] gives role 5 and target 3.
 */
using System;

namespace Server
{
    // [type][role+1]([target+1]) the target only for roles that have one (Guardian Angel, Survivor)
    public class AmnesiacChangedRoleMessage : BaseMessage
    {
        public readonly int RoleId;
        /// <summary>
        /// Stays -1 when the message has no target byte.
        /// </summary>
        public readonly int TargetId = -1;

        public AmnesiacChangedRoleMessage(byte[] data) : base(data)
        {
            try
            {
                RoleId = data[1] - 1;
                if (data.Length > 2)
                {
                    TargetId = data[2] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
