/*
 * Names the member by username as the single text field, like PartyKickMessage and
 * PartyInviteMessage.
 */
namespace Client.Home
{
    // [PartyGiveInvitePrivileges] username [00]
    public class PartyGiveInvitePrivilegesMessage : BaseMessage
    {
        public PartyGiveInvitePrivilegesMessage(string username)
            : base(MessageType.PartyGiveInvitePrivileges, username)
        {
        }
    }
}
