/*
 * Decodes (position, role) pairs into parallel arrays sized data.Length / 2, so the type byte
 * drops out: a 5-byte frame gives pairs from bytes 1-2 and 3-4, while an even length overruns and
 * fails as a format error.
 */
using System;

namespace Server
{
    // [type]([position+1][role+1])... one pair per teammate
    public class OtherMafiaMessage : BaseMessage
    {
        public readonly int[] Positions;
        public readonly int[] Roles;

        public OtherMafiaMessage(byte[] data) : base(data)
        {
            try
            {
                Positions = new int[data.Length / 2];
                Roles = new int[data.Length / 2];
                for (int i = 0; i < Positions.Length; ++i)
                {
                    Positions[i] = data[1 + 2 * i] - 1;
                    Roles[i] = data[2 + 2 * i] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
