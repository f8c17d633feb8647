// [type][isHost bool][isMe bool][position+1][lobbyIconId+1][username...] (bools 1 false, 2 true)
using System;

namespace Server
{
    public class UserJoinedGameMessage : BaseMessage
    {
        public readonly string Username;
        public readonly int LobbyPosition;
        public readonly int LobbyIconId;
        public readonly bool IsHost;
        public readonly bool IsMe;

        public UserJoinedGameMessage(byte[] data) : base(data)
        {
            try
            {
                // Two flag bytes come first, then two single-byte numbers, then the username.
                IsHost = GetBoolValue(data[1]);
                IsMe = GetBoolValue(data[2]);
                // Bytes 4 and 8 give lobby position 3 and icon id 7.
                LobbyPosition = data[3] - 1;
                LobbyIconId = data[4] - 1;
                // The username is read from index 5 to the end of the array, so nothing may follow
                // it.
                Username = BytesToString(data, 5);
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
