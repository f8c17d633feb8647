/*
 * Reads one availability flag from byte 1, where 2 means true and every other value means false; a
 * one-byte message becomes a parse error.
 */
using System;

namespace Server
{
    // [type][isAvailable 1|2]
    public class CheckUsernameResultMessage : BaseMessage
    {
        public readonly bool IsAvailable;

        public CheckUsernameResultMessage(byte[] data) : base(data)
        {
            try
            {
                IsAvailable = GetBoolValue(data[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
