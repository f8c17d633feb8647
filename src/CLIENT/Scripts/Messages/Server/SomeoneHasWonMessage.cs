/*
 * Reads the winning faction from the second byte as sent, then the winning positions from every
 * later byte, each shifted down by one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class SomeoneHasWonMessage : BaseMessage
    {
        public readonly int WinningFaction;
        public readonly List<int> WinningPositions = new List<int>();

        public SomeoneHasWonMessage(byte[] data) : base(data)
        {
            try
            {
                WinningFaction = (int)data[1];
                for (int i = 2; i < data.Length; ++i)
                {
                    // A payload of two bytes gives a faction with no positions. A byte of 4
                    // becomes position 3.
                    WinningPositions.Add(data[i] - 1);
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
