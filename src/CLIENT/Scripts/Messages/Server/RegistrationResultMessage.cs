// [type][status+1]
using System;

namespace Server
{
    public class RegistrationResultMessage : BaseMessage
    {
        public readonly RegistrationStatus Status;

        public RegistrationResultMessage(byte[] data) : base(data)
        {
            try
            {
                // The status byte is the enum value plus one, so byte 1 is RegistrationStatus
                // value 0; a missing byte throws into the catch.
                Status = (RegistrationStatus)(data[1] - 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
