/*
 * Parses a comma-separated list of purchased pet ids into pets, in the order received.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server

{
    public class PurchasedPetsMessage : BaseMessage
    {
        public List<int> pets = new List<int>();

        public PurchasedPetsMessage(byte[] data) : base(data)
        {
            try
            {
                string[] petStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < petStrings.Length; ++i)
                {
                    // Int32.Parse throws on a non-numeric field or on the lone empty field of an
                    // empty payload. Repeated ids are kept.
                    this.pets.Add(Int32.Parse(petStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
