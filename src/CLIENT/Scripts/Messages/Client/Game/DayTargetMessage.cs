/*
 * Asks for a day target by position; position 3 is sent as byte 4.
 */
namespace Client.Game
{
    // [DayTarget][position+1][00], position 29 = no target
    public class DayTargetMessage : BaseMessage
    {
        public DayTargetMessage(int position) : base(MessageType.DayTarget, Bytes(position))
        {
        }
    }
}
