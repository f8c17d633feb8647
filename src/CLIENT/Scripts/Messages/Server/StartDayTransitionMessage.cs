/*
 * Collects dead positions from every byte after the first, each shifted down by one, so byte 7
 * becomes position 6.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class StartDayTransitionMessage : BaseMessage
    {
        public readonly List<int> DeadPositions = new List<int>();
        public StartDayTransitionMessage(byte[] data) : base(data)
        {
            try
            {
                // A one-byte payload yields an empty list.
                for (int i = 1; i < data.Length; ++i)
                {
                    DeadPositions.Add(data[i] - 1);
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
