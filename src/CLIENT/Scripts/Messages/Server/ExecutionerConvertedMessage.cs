/*
 * A payload-free message whose type byte alone is stored by the base.
 */
namespace Server
{
    // [type]
    public class ExecutionerConvertedMessage : BaseMessage
    {
        public ExecutionerConvertedMessage(byte[] data) : base(data)
        {
        }
    }
}
