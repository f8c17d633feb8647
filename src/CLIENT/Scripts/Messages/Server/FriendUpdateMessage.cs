// [type][accountId,status] (status: ActivityStatus as decimal)
using System;

namespace Server
{
    public class FriendUpdateMessage : BaseMessage
    {
        public readonly int AccountID;
        public readonly ActivityStatus Status;

        public FriendUpdateMessage(byte[] data) : base(data)
        {
            try
            {
                // Extra comma-separated parts are ignored; a missing second part throws and is
                // rewrapped.
                string[] parts = BytesToString(data, 1).Split(',');
                AccountID = Int32.Parse(parts[0]);
                // The cast does not check the number against ActivityStatus's members, so an
                // unknown code is kept as is.
                Status = (ActivityStatus)Int32.Parse(parts[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
