/*
 * Turns each character of the text payload into a role id by taking its ASCII byte and subtracting
 * one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Server
{
    public class RoleListMessage : BaseMessage
    {
        public readonly List<int> Roles = new List<int>();

        public RoleListMessage(byte[] data) : base(data)
        {
            try
            {
                // Each byte is one role, so character code 5 becomes role id 4. Empty text gives
                // an empty list.
                byte[] chars = System.Text.ASCIIEncoding.ASCII.GetBytes(this.BytesToString(data, 1));
                foreach (byte b in chars)
                { 
                    this.Roles.Add(b - 1); // All role IDs are sent 1 greater than what is used by the client
                }
            }
            catch (System.Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
