/*
 * Names the new host by username, not by position or id.
 */
namespace Client.Home
{
    // [PartyChangeHost] username [00]
    public class PartyChangeHostMessage : BaseMessage
    {
        public PartyChangeHostMessage(string username) : base(MessageType.PartyChangeHost, username)
        {
        }
    }
}
