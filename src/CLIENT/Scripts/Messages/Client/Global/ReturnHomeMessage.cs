/*
 * Carries no payload: only the type byte and the closing zero.
 */
namespace Client.Global
{
    // [ReturnHome][00]
    public class ReturnHomeMessage : BaseMessage
    {
        public ReturnHomeMessage() : base(MessageType.ReturnHome)
        {
        }
    }
}
