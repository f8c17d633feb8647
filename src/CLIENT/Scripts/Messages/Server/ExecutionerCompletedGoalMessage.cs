/*
 * Carries no payload; only the type byte is recorded by the base.
 */
namespace Server
{
    // [type]
    public class ExecutionerCompletedGoalMessage : BaseMessage
    {
        public ExecutionerCompletedGoalMessage(byte[] data) : base(data)
        {
        }
    }
}
