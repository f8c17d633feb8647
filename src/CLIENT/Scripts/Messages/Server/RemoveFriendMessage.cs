// [type][accountId as decimal text]
using System;

namespace Server
{
    public class RemoveFriendMessage : BaseMessage
    {
        public readonly int AccountId;

        public RemoveFriendMessage(byte[] data) : base(data)
        {
            try
            {
                // The id is text, so it can exceed a byte and has no plus-one offset; '1234' gives
                // 1234, and bad text throws.
                AccountId = Int32.Parse(BytesToString(data, 1));
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
