/*
 * Sends the note as one UTF-8 text field; null becomes empty text.
 */
namespace Client.Game
{
    // [SendDeathNote] note [00]
    public class SendDeathNoteMessage : BaseMessage
    {
        public SendDeathNoteMessage(string note) : base(MessageType.SendDeathNote, note)
        {
        }
    }
}
