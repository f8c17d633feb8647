/*
 * Reads a vote moved from one target to another: the voter, the old and new targets and a vote
 * count, each byte the value plus one.
 */
using System;

namespace Server
{
    // [type][source+1][previousTarget+1][target+1][voteCount+1]
    public class UserChangedVoteMessage : BaseMessage
    {
        public readonly int SourcePosition;
        public readonly int PreviousTargetPosition;
        public readonly int TargetPosition;
        public readonly int VoteCount;

        public UserChangedVoteMessage(byte[] data) : base(data)
        {
            try
            {
                SourcePosition = data[1] - 1;
                PreviousTargetPosition = data[2] - 1;
                TargetPosition = data[3] - 1;
                // Five bytes are needed; [type,1,3,4,2] gives voter 0, previous target 2, target 3
                // and count 1, while a shorter array throws into the catch.
                VoteCount = data[4] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
