/*
 * Carries no payload; it serializes to just two bytes, type and zero.
 */
namespace Client.Global
{
    // [Ping][00]
    public class PingMessage : BaseMessage
    {
        public PingMessage() : base(MessageType.Ping)
        {
        }
    }
}
