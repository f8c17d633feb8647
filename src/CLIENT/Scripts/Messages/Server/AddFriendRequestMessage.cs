// [type][success: 1 false, 2 true]
using System;

namespace Server
{
    public class AddFriendRequestMessage : BaseMessage
    {
        public readonly bool Success;

        public AddFriendRequestMessage(byte[] data) : base(data)
        {
            try
            {
                // Reads only the byte after the type byte; a message without it fails the index
                // and goes to ThrowNetworkMessageFormatException.
                Success = GetBoolValue(data[1]);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
