// [type][status+1]
using System;

namespace Server
{
    public class AcceptedPartyInviteMessage : BaseMessage
    {
        public readonly PartyMemberInviteStatus Status;

        public AcceptedPartyInviteMessage(byte[] data) : base(data)
        {
            try
            {
                // The status byte is sent 1 greater, so byte 1 becomes status 0; a missing byte
                // fails here.
                Status = (PartyMemberInviteStatus)(data[1] - 1);
            }
            catch (Exception e)
            {
                // Any failure above, such as a missing byte, goes to
                // ThrowNetworkMessageFormatException.
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
