// [type][status+1]
using System;

namespace Server
{
    public class LoginResultMessage : BaseMessage
    {
        public readonly LoginStatus Status;

        public LoginResultMessage(byte[] data) : base(data)
        {
            try
            {
                // Status travels offset by one, so byte 3 gives enum value 2; a frame lacking
                // index 1 throws and goes to the catch.
                Status = (LoginStatus)(data[1] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
