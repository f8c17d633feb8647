// [type][question...]
using System;

namespace Server
{
    public class CaptchaQuestion : BaseMessage
    {
        public readonly string Question;

        public CaptchaQuestion(byte[] data) : base(data)
        {
            try
            {
                // Everything after the type byte is decoded as UTF-8; a message made of the type
                // byte alone yields an empty question rather than an error.
                Question = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
