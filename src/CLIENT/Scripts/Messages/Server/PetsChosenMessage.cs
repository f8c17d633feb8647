/*
 * Reads pairs of byte values from the text payload into the Pets dictionary, shifting each key and
 * value down by one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Server
{
    public class PetsChosenMessage : BaseMessage
    {
        public readonly Dictionary<int, int> Pets = new Dictionary<int, int>();

        public PetsChosenMessage(byte[] data) : base(data)
        {
            try
            {
                byte[] chars = System.Text.ASCIIEncoding.ASCII.GetBytes(this.BytesToString(data, 1));
                // Steps two bytes at a time, so bytes 3 and 5 become key 2 and value 4. An odd
                // byte count overruns chars[i+1], and a repeated key makes Dictionary.Add throw;
                // both end in the catch.
                for (int i = 0; i < chars.Length; i += 2)
                {
                    Pets.Add(Convert.ToInt32(chars[i]) - 1, Convert.ToInt32(chars[i+1]) - 1);
                }
            }
            catch (Exception e)
            {
                this.ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
