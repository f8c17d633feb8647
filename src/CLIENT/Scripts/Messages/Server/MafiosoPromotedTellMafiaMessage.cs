/*
 * One position follows the type byte, offset by one so byte 4 yields 3; a frame too short to hold
 * it is a format error.
 */
using System;

namespace Server
{
    // [type][position+1]
    public class MafiosoPromotedTellMafiaMessage : BaseMessage
    {
        public readonly int Position;

        public MafiosoPromotedTellMafiaMessage(byte[] data) : base(data)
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
