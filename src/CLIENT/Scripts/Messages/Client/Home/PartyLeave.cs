/*
 * No payload; the type byte alone asks to leave the party.
 */
namespace Client.Home
{
    // [PartyLeave][00]
    public class PartyLeave : BaseMessage
    {
        public PartyLeave() : base(MessageType.PartyLeave)
        {
        }
    }
}
