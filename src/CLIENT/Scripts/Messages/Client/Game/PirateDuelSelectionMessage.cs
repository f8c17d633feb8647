/*
 * Sends the chosen attack as one byte; attack 0 goes as 1.
 */
namespace Client.Game
{
    // [PirateDuelSelection][attack+1][00]
    public class PirateDuelSelectionMessage : BaseMessage
    {
        public PirateDuelSelectionMessage(int attack) : base(MessageType.PirateDuelSelection, Bytes(attack))
        {
        }
    }
}
