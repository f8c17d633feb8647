/*
 * Sends the party chat text as the single UTF-8 field.
 */
namespace Client.Home
{
    // [PartyMessage] text [00]
    public class PartyMessage : BaseMessage
    {
        public PartyMessage(string text) : base(MessageType.PartyMessage, text)
        {
        }
    }
}
