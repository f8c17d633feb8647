/*
 * Reads byte pairs after the type byte into a dictionary keyed by position, with each byte one
 * higher than its value; e.g. bytes 1,3 map position 0 to character 2.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type]([position+1][character+1])... one pair per player
    public class CharactersChosenMessage : BaseMessage
    {
        public readonly Dictionary<int, int> Characters = new Dictionary<int, int>();

        public CharactersChosenMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; i += 2)
                {
                    // An odd number of payload bytes overruns data[i + 1], and a repeated position
                    // makes Add throw; both become a parse error.
                    Characters.Add(data[i] - 1, data[i + 1] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
