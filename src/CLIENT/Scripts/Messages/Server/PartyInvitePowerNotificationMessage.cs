// [type][username...]
using System;

namespace Server
{
    public class PartyInvitePowerNotificationMessage : BaseMessage
    {
        public readonly string Username;

        public PartyInvitePowerNotificationMessage(byte[] data) : base(data)
        {
            try
            {
                // The name is the only payload, so decoding starts at index 1 with no position or
                // status byte to skip.
                Username = BytesToString(data, 1);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
