/*
 * Parses star-separated records into RoleLotInfo entries in the order received. Each record holds
 * three comma-separated integers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class RoleLotsInfoMessage : BaseMessage
    {
        public readonly List<RoleLotInfo> RoleLots = new List<RoleLotInfo>();

        public RoleLotsInfoMessage(byte[] data) : base(data)
        {
            try
            {
                string[] parts = this.BytesToString(data, 1).Split(new char[] { '*' });

                foreach (string part in parts)
                {
                    string[] pairs = part.Split(new char[] { ',' });
                    int id = Int32.Parse(pairs[0]);
                    // Convert.ToInt32 on a string parses like Int32.Parse, so a non-numeric field
                    // throws. A record with fewer than three fields overruns pairs and throws as
                    // well.
                    this.RoleLots.Add(new RoleLotInfo(id, Convert.ToInt32(pairs[1]), Convert.ToInt32(pairs[2])));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
