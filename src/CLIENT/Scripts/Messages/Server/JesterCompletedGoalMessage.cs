/*
 * Every byte after the type is one position, sent one higher; a message made of the type byte
 * alone yields an empty list. E.g. bytes 2,5 give positions 1 and 4.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type][position+1]... the players who did not vote innocent
    public class JesterCompletedGoalMessage : BaseMessage
    {
        public readonly List<int> NonInnocentPositions = new List<int>();

        public JesterCompletedGoalMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; ++i)
                {
                    NonInnocentPositions.Add(data[i] - 1);
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
