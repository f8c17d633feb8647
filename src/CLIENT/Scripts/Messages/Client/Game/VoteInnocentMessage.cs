/*
 * No payload; it differs from VoteGuiltyMessage only in its type byte.
 */
namespace Client.Game
{
    // [VoteInnocent][00]
    public class VoteInnocentMessage : BaseMessage
    {
        public VoteInnocentMessage() : base(MessageType.VoteInnocent)
        {
        }
    }
}
