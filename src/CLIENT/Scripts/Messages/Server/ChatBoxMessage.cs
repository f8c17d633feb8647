// [type][position+1][source+1][text...] (source is the position for a player's own words)
using System;

namespace Server
{
    public class ChatBoxMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int Source;
        public readonly string Text;

        public ChatBoxMessage(byte[] data) : base(data)
        {
            try
            {
                // Bytes 1 and 2 each carry a value plus one, so a 0 in either gives -1.
                Position = data[1] - 1;
                Source = data[2] - 1;
                // The text starts at byte 3 and runs to the end; exactly three bytes give empty
                // text, and fewer make the reads above throw.
                Text = BytesToString(data, 3);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
