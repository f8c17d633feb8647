/*
 * Sends the game mode id as one byte; id 1 goes as 2.
 */
namespace Client.Home
{
    // [JoinGame][gameModeId+1][00]
    public class JoinGameMessage : BaseMessage
    {
        public JoinGameMessage(int gameModeId) : base(MessageType.JoinGame, Bytes(gameModeId))
        {
        }
    }
}
