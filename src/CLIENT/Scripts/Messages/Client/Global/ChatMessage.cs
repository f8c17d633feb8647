/*
 * Sends the chat text as the single UTF-8 text field.
 */
namespace Client.Global
{
    // [ChatMessage] text [00]
    public class ChatMessage : BaseMessage
    {
        public ChatMessage(string text) : base(MessageType.ChatMessage, text)
        {
        }
    }
}
