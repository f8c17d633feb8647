/*
 * Parses a comma-separated list of purchased house ids into houses, keeping their order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class PurchasedHousesMessage : BaseMessage
    {
        public List<int> houses = new List<int>();

        public PurchasedHousesMessage(byte[] data) : base(data)
        {
            try
            {
                string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < charStrings.Length; ++i)
                {
                    // Int32.Parse throws on a non-numeric field and on the one empty field that an
                    // empty payload splits into. Duplicates are added as they come.
                    this.houses.Add(Int32.Parse(charStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
