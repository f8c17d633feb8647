/*
 * Decodes a whisper as a SourceType code and two positions, each a byte sent plus one, followed by
 * text from index 4. Bytes 1, 4, 6 then 'hi' give SenderMessage, Position 3, Position2 5 and
 * Message hi.
 */
using System;

namespace Server
{
    // [type][sourceType+1][position+1][position2+1][text]: position is the other party, or the sender of a whisper between others
    public class PrivateMessage : BaseMessage
    {
        public readonly SourceType SourceType;
        public readonly int Position;
        public readonly int Position2;
        public readonly string Message;

        public PrivateMessage(byte[] data) : base(data)
        {
            try
            {
                SourceType = (SourceType)(data[1] - 1);
                Position = data[2] - 1;
                Position2 = data[3] - 1;
                Message = BytesToString(data, 4);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
