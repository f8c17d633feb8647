/*
 * No payload; the type byte alone carries the request.
 */
namespace Client.Lobby
{
    // [Repick][00]
    public class RepickMessage : BaseMessage
    {
        public RepickMessage() : base(MessageType.Repick)
        {
        }
    }
}
