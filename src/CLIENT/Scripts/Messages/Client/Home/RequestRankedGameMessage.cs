/*
 * Same layout as JoinGameMessage under its own type byte; mode id 2 goes as 3.
 */
namespace Client.Home
{
    // [RequestRankedGame][gameModeId+1][00]
    public class RequestRankedGameMessage : BaseMessage
    {
        public RequestRankedGameMessage(int gameModeId)
            : base(MessageType.RequestRankedGame, Bytes(gameModeId))
        {
        }
    }
}
