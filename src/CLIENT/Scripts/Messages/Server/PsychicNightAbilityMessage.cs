/*
 * Reads an ability type from the second byte and a list of positions from every later byte, each
 * position shifted down by one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class PsychicNightAbilityMessage : BaseMessage
    {
        public readonly int Type;
        public readonly List<int> Positions;

        public PsychicNightAbilityMessage(byte[] data) : base(data)
        {
            try
            {
                Type = data[1];

                // Capacity equals the number of position bytes. If the second to fourth bytes are
                // 1, 4 and 7, Type is 1 and the positions are 3 and 6. A two-byte payload gives an
                // empty list.
                Positions = new List<int>(data.Length - 2);
                for (int i = 2; i < data.Length; ++i)
                {
                    Positions.Add((int)(data[i]) - 1);
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
