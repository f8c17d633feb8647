// [type][isSelf: 1 false, 2 true][friend's accountId,unix seconds,text...]
using System;

namespace Server
{
    public class FriendMessage : BaseMessage
    {
        public readonly int AccountId;
        public readonly string Message;
        public readonly bool IsSelfMessage;
        public readonly DateTime Timestamp;

        public FriendMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 1 is a 1|2 flag, with 2 meaning the message is the player's own.
                IsSelfMessage = GetBoolValue(data[1]);
                // The split stops at three parts, so commas in the message text stay in Message.
                string[] parts = BytesToString(data, 2).Split(new char[] { ',' }, 3);
                AccountId = Int32.Parse(parts[0]);
                // Unix seconds become a DateTime in the device's local time zone; e.g. 60 is one
                // minute after the Unix epoch, shown in local time.
                Timestamp = DateTimeOffset.FromUnixTimeSeconds(Int64.Parse(parts[1])).LocalDateTime;
                Message = parts[2];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
