// [type][passed: 1 false, 2 true]
using System;

namespace Server
{
    public class CaptchaResult : BaseMessage
    {
        public readonly bool Status;

        public CaptchaResult(byte[] data) : base(data)
        {
            try
            {
                // Only a byte of 2 counts as passed; 1, 0 or any other value gives false, and a
                // missing byte throws.
                Status = GetBoolValue(data[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
