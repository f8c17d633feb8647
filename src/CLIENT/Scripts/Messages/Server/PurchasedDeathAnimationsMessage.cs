/*
 * Parses a comma-separated list of purchased death animation ids into deathAnimations, in the
 * order sent.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server

{
    public class PurchasedDeathAnimationsMessage : BaseMessage
    {
        public List<int> deathAnimations = new List<int>();

        public PurchasedDeathAnimationsMessage(byte[] data) : base(data)
        {
            try
            {
                string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < charStrings.Length; ++i)
                {
                    // A non-numeric field, or the single empty field of an empty payload, makes
                    // Int32.Parse throw into the catch. Repeated ids are kept.
                    this.deathAnimations.Add(Int32.Parse(charStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
