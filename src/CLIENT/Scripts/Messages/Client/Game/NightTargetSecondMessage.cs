/*
 * Same layout as NightTargetMessage, under its own type byte for a second target.
 */
namespace Client.Game
{
    // [NightTargetSecond][position+1][00], position 29 = no target
    public class NightTargetSecondMessage : BaseMessage
    {
        public NightTargetSecondMessage(int position) : base(MessageType.NightTargetSecond, Bytes(position))
        {
        }
    }
}
