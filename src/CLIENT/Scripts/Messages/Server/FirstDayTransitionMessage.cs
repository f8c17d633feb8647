/*
 * No payload; the base constructor stores the type byte only.
 */
namespace Server
{
    // [type]
    public class FirstDayTransitionMessage : BaseMessage
    {
        public FirstDayTransitionMessage(byte[] data) : base(data)
        {
        }
    }
}
