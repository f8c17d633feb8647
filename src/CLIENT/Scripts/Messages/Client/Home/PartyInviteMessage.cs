/*
 * Invites by username, sent as the single UTF-8 text field.
 */
namespace Client.Home
{
    // [PartyInvite] username [00]
    public class PartyInviteMessage : BaseMessage
    {
        public PartyInviteMessage(string username) : base(MessageType.PartyInvite, username)
        {
        }
    }
}
