/*
 * Parses a comma-separated list of purchased background ids into backgrounds, keeping their order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server
{
    public class PurchasedBackgroundsMessage : BaseMessage
    {
        public List<int> backgrounds = new List<int>();

        public PurchasedBackgroundsMessage(byte[] data) : base(data)
        {
            try
            {
                string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < charStrings.Length; ++i)
                {
                    // Each field must be a whole number. The one empty field produced by an empty
                    // payload throws, as does any non-numeric text. Duplicates are kept.
                    this.backgrounds.Add(Int32.Parse(charStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
