/*
 * Payload-free notice; the array is only passed on to BaseMessage.
 */
namespace Server
{
    // [type]
    public class LynchUserMessage : BaseMessage
    {
        public LynchUserMessage(byte[] data) : base(data)
        {
        }
    }
}
