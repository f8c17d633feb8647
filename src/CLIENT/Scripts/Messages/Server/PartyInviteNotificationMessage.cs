// [type][partyId,hostUsername]
using System;

namespace Server
{
    public class PartyInviteNotificationMessage : BaseMessage
    {
        public readonly PartyInvite PartyInvite;

        public PartyInviteNotificationMessage(byte[] data) : base(data)
        {
            try
            {
                // A split limit of two keeps commas inside the host name: '42,ann' gives party id
                // 42 and host ann, and a non-numeric id or a missing comma throws into the catch.
                string[] parts = BytesToString(data, 1).Split(new char[] { ',' }, 2);
                PartyInvite = new PartyInvite(Int32.Parse(parts[0]), parts[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
