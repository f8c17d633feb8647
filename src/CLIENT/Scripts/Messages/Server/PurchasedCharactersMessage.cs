/*
 * Parses a comma-separated list of purchased character ids into characters, in the order received.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Server

{
    public class PurchasedCharactersMessage : BaseMessage
    {
        public List<int> characters = new List<int>();

        public PurchasedCharactersMessage(byte[] data) : base(data)
        {
            try
            {
                string[] charStrings = this.BytesToString(data, 1).Split(new char[] { ',' });
                for (int i = 0; i < charStrings.Length; ++i)
                {
                    // Each field must parse as an integer. An empty payload yields one empty
                    // field, which throws; a repeated id is simply added again.
                    this.characters.Add(Int32.Parse(charStrings[i]));
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
