/*
 * Parses the taunt id from decimal text after the type byte, with no plus-one offset; '25' gives
 * 25, and bad text gives a format error.
 */
using System;

namespace Server
{
    // [type][tauntId in decimal text]
    public class TauntConsumedMessage : BaseMessage
    {
        public readonly int TauntId;

        public TauntConsumedMessage(byte[] data) : base(data)
        {
            try
            {
                TauntId = int.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
