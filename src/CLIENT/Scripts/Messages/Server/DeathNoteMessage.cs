/*
 * Reads a position from byte 1, sent one higher than its value, and takes every later byte as
 * UTF-8 note text, which may be empty.
 */
using System;

namespace Server
{
    // [type][position+1][note text]
    public class DeathNoteMessage : BaseMessage
    {
        public readonly int Position;
        public readonly string DeathNote;

        public DeathNoteMessage(byte[] data) : base(data)
        {
            try
            {
                Position = data[1] - 1;
                DeathNote = BytesToString(data, 2);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
