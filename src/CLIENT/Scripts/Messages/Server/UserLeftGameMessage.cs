// [type][removeFromLobby: 1 false, 2 true][position+1]
using System;

namespace Server
{
    public class UserLeftGameMessage : BaseMessage
    {
        public readonly int Position;
        public readonly bool ShouldRemoveFromLobby;

        public UserLeftGameMessage(byte[] data) : base(data)
        {
            try
            {
                // The flag comes before the position here, so the position is the third byte, not
                // the second as in UserDisconnectedMessage.
                ShouldRemoveFromLobby = GetBoolValue(data[1]);
                // [type,2,4] gives ShouldRemoveFromLobby true and position 3.
                Position = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
