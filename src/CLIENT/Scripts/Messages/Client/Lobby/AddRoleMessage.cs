/*
 * Sends the role id as one byte; id 0 goes as 1.
 */
namespace Client.Lobby
{
    // [AddRole][roleId+1][00]
    public class AddRoleMessage : BaseMessage
    {
        public AddRoleMessage(int roleId) : base(MessageType.AddRole, Bytes(roleId))
        {
        }
    }
}
