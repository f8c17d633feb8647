/*
 * No payload; construction just forwards the array to BaseMessage.
 */
namespace Server
{
    // [type]
    public class MediumCommunicatingMessage : BaseMessage
    {
        public MediumCommunicatingMessage(byte[] data) : base(data)
        {
        }
    }
}
