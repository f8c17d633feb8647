/*
 * No payload; the type byte alone tells the server the vote.
 */
namespace Client.Game
{
    // [VoteGuilty][00]
    public class VoteGuiltyMessage : BaseMessage
    {
        public VoteGuiltyMessage() : base(MessageType.VoteGuilty)
        {
        }
    }
}
