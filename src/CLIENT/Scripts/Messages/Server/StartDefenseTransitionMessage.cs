/*
 * Reads one position from the second byte, shifted down by one, so 3 becomes 2. A one-byte payload
 * throws into the catch.
 */
using System;
using UnityEngine;

namespace Server
{
    public class StartDefenseTransitionMessage : BaseMessage
    {
        public readonly int Position;

        public StartDefenseTransitionMessage(byte[] data) : base(data)
        {
            try
            {
                Position = Convert.ToInt32(data[1]) - 1;
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
