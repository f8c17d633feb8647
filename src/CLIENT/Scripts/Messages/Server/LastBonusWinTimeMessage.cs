// [type][seconds since the last bonus win, decimal text]
using System;

namespace Server
{
    public class LastBonusWinTimeMessage : BaseMessage
    {
        public readonly int LastBonusWinTime;

        public LastBonusWinTimeMessage(byte[] data) : base(data)
        {
            try
            {
                // The whole text after the type byte is one decimal integer; empty text or a value
                // beyond the Int32 range throws and is rewrapped.
                LastBonusWinTime = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
