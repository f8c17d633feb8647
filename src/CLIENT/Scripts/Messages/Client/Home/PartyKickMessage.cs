/*
 * Names the member to remove by username, as text.
 */
namespace Client.Home
{
    // [PartyKick] username [00]
    public class PartyKickMessage : BaseMessage
    {
        public PartyKickMessage(string username) : base(MessageType.PartyKick, username)
        {
        }
    }
}
