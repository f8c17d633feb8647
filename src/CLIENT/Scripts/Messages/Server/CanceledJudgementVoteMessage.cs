/*
 * Reads one player position from byte 1, which the server sends one higher, so byte 3 gives
 * position 2; a missing byte becomes a parse error.
 */
using System;

namespace Server
{
    // [type][position+1]
    public class CanceledJudgementVoteMessage : BaseMessage
    {
        public readonly int Position;

        public CanceledJudgementVoteMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
