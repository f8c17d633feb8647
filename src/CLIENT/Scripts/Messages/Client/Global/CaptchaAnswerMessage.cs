/*
 * Sends the answer as typed, as the single UTF-8 text field.
 */
namespace Client.Global
{
    // [CaptchaAnswer] answer [00]
    public class CaptchaAnswerMessage : BaseMessage
    {
        public CaptchaAnswerMessage(string answer) : base(MessageType.CaptchaAnswer, answer)
        {
        }
    }
}
