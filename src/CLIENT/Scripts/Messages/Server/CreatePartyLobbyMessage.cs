// [type][lobbyType+1] (kept as sent: FriendService takes the 1 off)
using System;

namespace Server
{
    public class CreatePartyLobbyMessage : BaseMessage
    {
        public readonly int lobbyType;

        public CreatePartyLobbyMessage(byte[] data) : base(data)
        {
            try
            {
                // Unlike most fields in these messages, the raw byte is kept without subtracting
                // one, so a lobby type sent as 1 stays 1.
                lobbyType = data[1];
            }
            catch (Exception e)
            {
                ThrowNetworkMessageFormatException(e);
            }
        }
    }
}
