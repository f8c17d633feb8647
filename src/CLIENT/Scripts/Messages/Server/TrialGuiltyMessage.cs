/*
 * Reads the innocent and guilty vote tallies of a trial from the second and third bytes, each sent
 * as the count plus one.
 */
using System;

namespace Server
{
    // [type][innocentVotes+1][guiltyVotes+1]
    public class TrialGuiltyMessage : BaseMessage
    {
        public readonly int InnocentVoteCount;
        public readonly int GuiltyVoteCount;

        public TrialGuiltyMessage(byte[] data) : base(data)
        {
            try
            {
                // Bytes 3 and 6 give 2 innocent and 5 guilty; fewer than three bytes throws into
                // the catch.
                InnocentVoteCount = data[1] - 1;
                GuiltyVoteCount = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
