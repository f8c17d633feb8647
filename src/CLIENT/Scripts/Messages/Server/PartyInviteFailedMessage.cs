// [type][status+1][username...]
using System;

namespace Server
{
    public class PartyInviteFailedMessage : BaseMessage
    {
        public readonly string Username;
        public readonly PartyMemberInviteStatus Status;

        public PartyInviteFailedMessage(byte[] data) : base(data)
        {
            try
            {
                // The status code, sent plus one, sits before the name, so the username text
                // starts at index 2; byte 3 then 'bob' gives enum value 2 and Username bob.
                Status = (PartyMemberInviteStatus)(data[1] - 1);
                Username = BytesToString(data, 2);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
