/*
 * Reads a cast vote: the voter, the target and a vote count, each byte holding its value plus one.
 */
using System;

namespace Server
{
    // [type][source+1][target+1][voteCount+1]
    public class UserVotedMessage : BaseMessage
    {
        public readonly int SourcePosition;
        public readonly int TargetPosition;
        public readonly int VoteCount;

        public UserVotedMessage(byte[] data) : base(data)
        {
            try
            {
                SourcePosition = data[1] - 1;
                TargetPosition = data[2] - 1;
                // [type,3,6,2] gives voter 2, target 5 and count 1.
                VoteCount = data[3] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
