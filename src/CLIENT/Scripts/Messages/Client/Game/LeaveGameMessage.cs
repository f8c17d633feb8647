/*
 * Carries no payload: only the type byte and the ending zero.
 */
namespace Client.Game
{
    // [LeaveGame][00]
    public class LeaveGameMessage : BaseMessage
    {
        public LeaveGameMessage() : base(MessageType.LeaveGame)
        {
        }
    }
}
