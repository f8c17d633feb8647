// [type][success: 1 false, 2 true] then on success [accountId,status,ownsCoven(0|1)] (status: ActivityStatus as decimal)
using System;

namespace Server
{
    public class ConfirmFriendRequestMessage : BaseMessage
    {
        public readonly bool Success;
        public readonly int AccountID;
        public readonly ActivityStatus Status;
        public readonly bool OwnsCoven;

        public ConfirmFriendRequestMessage(byte[] data) : base(data)
        {
            try
            {
                Success = GetBoolValue(data[1]);
                // When the flag is not 2 no text is read, so AccountID stays 0, Status holds the
                // enum's zero value and OwnsCoven is false.
                if (Success)
                {
                    // The text from byte 2 is split on commas; fewer than three parts or a
                    // non-numeric field throws and is rewrapped.
                    string[] parts = BytesToString(data, 2).Split(',');
                    AccountID = Int32.Parse(parts[0]);
                    Status = (ActivityStatus)Int32.Parse(parts[1]);
                    // Only the text "1" sets OwnsCoven.
                    OwnsCoven = parts[2] == "1";
                }
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
