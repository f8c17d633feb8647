/*
 * Reads a position and a vote code, each one byte sent plus one; bytes 3 and 2 give Position 2 and
 * Vote 1, kept as plain ints.
 */
using System;

namespace Server
{
    // [type][position+1][vote+1]
    public class TellJudgementVotesMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int Vote;

        public TellJudgementVotesMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                Vote = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
