/*
 * Reads a role id and a position, plus a target position when the payload is exactly four bytes
 * long, each shifted down by one.
 */
using System;
using UnityEngine;

namespace Server
{
    public class RoleAndPositionMessage : BaseMessage
    {
        public readonly int RoleId;
        public readonly int Position;
        public readonly int? TargetPosition;

        public RoleAndPositionMessage(byte[] data) : base(data)
        {
            try
            {
                RoleId = Convert.ToByte(data[1]) - 1;
                Position = Convert.ToByte(data[2]) - 1;
                // Any other length leaves TargetPosition null. A three-byte payload whose later
                // bytes are 3 and 5 gives role 2, position 4 and no target.
                if (data.Length == 4)
                {
                    TargetPosition = Convert.ToByte(data[3]) - 1;
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
