/*
 * Reads three values from bytes 1 to 3, each sent one higher; a message shorter than four bytes
 * fails as a parse error, and extra bytes are ignored.
 */
using System;

namespace Server
{
    // [type][brand+1][gameMode+1][result+1]
    public class HostSetPartyConfigsMessage : BaseMessage
    {
        public readonly int Brand;
        public readonly int GameMode;
        public readonly int Result;

        public HostSetPartyConfigsMessage(byte[] data) : base(data)
        {
            try
            {
                Brand = data[1] - 1;
                GameMode = data[2] - 1;
                Result = data[3] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
