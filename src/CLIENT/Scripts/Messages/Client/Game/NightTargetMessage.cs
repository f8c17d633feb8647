/*
 * Sets the night target by position; position 0 goes as byte 1.
 */
namespace Client.Game
{
    // [NightTarget][position+1][00], position 29 = no target
    public class NightTargetMessage : BaseMessage
    {
        public NightTargetMessage(int position) : base(MessageType.NightTarget, Bytes(position))
        {
        }
    }
}
