/*
 * Removes by list index, not by role id; index 0 goes as 1.
 */
namespace Client.Lobby
{
    // [RemoveRole][index+1][00]
    public class RemoveRoleMessage : BaseMessage
    {
        public RemoveRoleMessage(int index) : base(MessageType.RemoveRole, Bytes(index))
        {
        }
    }
}
