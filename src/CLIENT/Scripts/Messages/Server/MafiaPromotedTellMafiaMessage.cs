/*
 * Extracts one position, stored on the wire as value plus one, so byte 6 gives Position 5; short
 * frames are reported as format errors.
 */
using System;

namespace Server
{
    // [type][position+1]
    public class MafiaPromotedTellMafiaMessage : BaseMessage
    {
        public readonly int Position;

        public MafiaPromotedTellMafiaMessage(byte[] data) : base(data)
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
