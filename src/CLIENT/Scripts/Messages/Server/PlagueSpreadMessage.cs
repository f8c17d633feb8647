/*
 * Reads one position from the second byte, shifted down by one, so a byte of 1 becomes position 0
 * and a byte of 5 becomes 4.
 */
using System;
using UnityEngine;

namespace Server
{
    public class PlagueSpreadMessage : BaseMessage
    {
        public readonly int Position;

        public PlagueSpreadMessage(byte[] data) : base(data)
        {
            try
            {
                this.Position = data[1] - 1;
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
