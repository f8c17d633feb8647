/*
 * Appends one VampireInfo per (position, flag) pair after the type byte, in frame order, stepping
 * by two from index 1. A 5-byte frame gives two entries, each with its position from the first
 * byte less one and IsYoungest from GetBoolValue of the second. An even length leaves a lone last
 * byte, and reading its partner throws into the format-error handler.
 */
using System;
using System.Collections.Generic;

namespace Server
{
    // [type]([position+1][isYoungest 1|2])... one pair per vampire
    public class OtherVampiresMessage : BaseMessage
    {
        public class VampireInfo
        {
            public readonly int Position;
            public readonly bool IsYoungest;

            public VampireInfo(int position, bool isYoungest)
            {
                Position = position;
                IsYoungest = isYoungest;
            }
        }

        public readonly List<VampireInfo> Vampires = new List<VampireInfo>();

        public OtherVampiresMessage(byte[] data) : base(data)
        {
            try
            {
                for (int i = 1; i < data.Length; i += 2)
                {
                    Vampires.Add(new VampireInfo(data[i] - 1, GetBoolValue(data[i + 1])));
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
