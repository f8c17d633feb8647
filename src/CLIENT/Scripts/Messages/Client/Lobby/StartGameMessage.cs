/*
 * No payload; the type byte alone asks to start the game.
 */
namespace Client.Lobby
{
    // [StartGame][00]
    public class StartGameMessage : BaseMessage
    {
        public StartGameMessage() : base(MessageType.StartGame)
        {
        }
    }
}
