/*
 * Votes for a player by position; position 6 goes as byte 7.
 */
namespace Client.Game
{
    // [VoteTarget][position+1][00]
    public class VoteTargetMessage : BaseMessage
    {
        public VoteTargetMessage(int position) : base(MessageType.VoteTarget, Bytes(position))
        {
        }
    }
}
