/*
 * Reads (position, house) byte pairs after the type byte into a dictionary keyed by position,
 * subtracting one from each; e.g. bytes 3,2 map position 2 to house 1.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type]([position+1][house+1])... one pair per player
    public class HousesChosenMessage : BaseMessage
    {
        public readonly Dictionary<int, int> Houses = new Dictionary<int, int>();

        public HousesChosenMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; i += 2)
                {
                    // A lone trailing byte or a repeated position throws and becomes a parse
                    // error.
                    Houses.Add(data[i] - 1, data[i + 1] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
