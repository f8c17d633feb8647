/*
 * Reads a role id from the second byte, shifted down by one like the ids in RoleListMessage, so a
 * byte of 9 gives role 8.
 */
using System;
using UnityEngine;

namespace Server
{
    public class TellJanitorTargetsRoleMessage : BaseMessage
    {
        public readonly int Role;

        public TellJanitorTargetsRoleMessage(byte[] data) : base(data)
        {
            try
            {
                Role = Convert.ToInt32(data[1]) -1;
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
