/*
 * Reads the winning group from byte 1 minus one, so a byte of 3 gives group 2; a missing byte
 * becomes a parse error.
 */
using System;

namespace Server
{
    // [type][winningGroup+1]
    public class FacebookShareWinMessage : BaseMessage
    {
        public readonly int WinningGroupId;

        public FacebookShareWinMessage(byte[] data) : base(data)
        {
            try
            {
                WinningGroupId = data[1] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
