/*
 * Reads the sender's position from the byte after the type byte, sent 1 greater, and the chat text
 * from index 2 onward. [type][5]"hi" gives position 4 and "hi".
 */
using System;

namespace Server
{
    // [type][position+1][text]
    public class AfterGameScreenChatMessage : BaseMessage
    {
        public readonly int Position;
        public readonly string Message;

        public AfterGameScreenChatMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                Message = BytesToString(data, 2);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
