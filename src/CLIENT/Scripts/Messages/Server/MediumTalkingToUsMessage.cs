/*
 * Carries nothing but its type, so there is nothing to parse.
 */
namespace Server
{
    // [type]
    public class MediumTalkingToUsMessage : BaseMessage
    {
        public MediumTalkingToUsMessage(byte[] data) : base(data)
        {
        }
    }
}
