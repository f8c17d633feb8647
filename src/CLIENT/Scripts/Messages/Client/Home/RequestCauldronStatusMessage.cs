/*
 * No payload; the type byte alone asks for the cauldron status.
 */
namespace Client.Home
{
    // [RequestCauldronStatus][00]
    public class RequestCauldronStatusMessage : BaseMessage
    {
        public RequestCauldronStatusMessage() : base(MessageType.RequestCauldronStatus)
        {
        }
    }
}
