/*
 * Parses a comma-separated list of purchased account item ids into items, in the order received.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server

{
    public class PurchasedAccountItemsMessage : BaseMessage
    {
        public List<int> items = new List<int>();

        public PurchasedAccountItemsMessage(byte[] data) : base(data)
        {
            try
            {
                string[] itemStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < itemStrings.Length; ++i)
                {
                    // An empty payload splits into one empty field, so Int32.Parse throws and the
                    // error goes to the catch. Repeated ids are kept as separate entries.
                    items.Add(Int32.Parse(itemStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
