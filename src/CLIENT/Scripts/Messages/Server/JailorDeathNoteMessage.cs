/*
 * Reads a position and a choice from bytes 1 and 2, each one higher than its value, so bytes 1,2
 * give position 0 and choice 1.
 */
using System;

namespace Server
{
    // [type][position+1][choice+1]
    public class JailorDeathNoteMessage : BaseMessage
    {
        public readonly int Position;
        public readonly int Choice;

        public JailorDeathNoteMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                Choice = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
