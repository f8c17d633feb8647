/*
 * Same layout as SendDeathNoteMessage, but under the SendJailorDeathNote type byte.
 */
namespace Client.Game
{
    // [SendJailorDeathNote] note [00]
    public class SendJailorDeathNoteMessage : BaseMessage
    {
        public SendJailorDeathNoteMessage(string note) : base(MessageType.SendJailorDeathNote, note)
        {
        }
    }
}
