/*
 * Sends the game mode as one byte; mode 0 goes as 1.
 */
namespace Client.Home
{
    // [PartyStart][gameMode+1][00]
    public class PartyStartMessage : BaseMessage
    {
        public PartyStartMessage(int gameMode) : base(MessageType.PartyStart, Bytes(gameMode))
        {
        }
    }
}
