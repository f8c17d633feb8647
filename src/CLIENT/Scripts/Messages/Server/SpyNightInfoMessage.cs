// [type][spyMessageId+1]...
using System;

namespace Server
{
    public class SpyNightInfoMessage : BaseMessage
    {
        public readonly int[] SpyMessageIds;

        public SpyNightInfoMessage(byte[] data) : base(data)
        {
            try
            {
                // One id per byte after the type, so the array holds data.Length - 1 entries;
                // bytes 3 and 1 give ids 2 and 0, and a type-only frame gives an empty array.
                SpyMessageIds = new int[data.Length - 1];
                for (int i = 1; i < data.Length; ++i)
                {
                    SpyMessageIds[i - 1] = data[i] - 1;
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
