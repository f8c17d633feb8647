/*
 * No payload; the type byte alone asks for a new party.
 */
namespace Client.Home
{
    // [PartyCreate][00]
    public class PartyCreateMessage : BaseMessage
    {
        public PartyCreateMessage() : base(MessageType.PartyCreate)
        {
        }
    }
}
