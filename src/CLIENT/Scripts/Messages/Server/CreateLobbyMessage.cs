// [type][isHost: 1 false, 2 true][gameModeId+1]
using System;

namespace Server
{
    public class CreateLobbyMessage : BaseMessage
    {
        public readonly int GameModeId;
        public readonly bool IsHost;

        public CreateLobbyMessage(byte[] data) : base(data)
        {
            try
            {
                // Byte 1 is a 1|2 flag and not an offset value, while byte 2 carries the game mode
                // id plus one, so 1 gives 0.
                IsHost = GetBoolValue(data[1]);
                GameModeId = data[2] - 1;
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
