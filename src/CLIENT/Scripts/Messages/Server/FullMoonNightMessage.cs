/*
 * Has no fields; only the type byte is kept by the base.
 */
namespace Server
{
    // [type]
    public class FullMoonNightMessage : BaseMessage
    {
        public FullMoonNightMessage(byte[] data) : base(data)
        {
        }
    }
}
