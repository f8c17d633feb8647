/*
 * Builds one TextMeshPro rich-text string from a chat message. The body is wrapped in bold and
 * italic tags from its style, then prefixed with the sender and the style's separator when there
 * is a sender. Without a style the body stays plain, ": " separates the sender, and the label
 * keeps its colour and size.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// One line of a chat box: the sender and the text, drawn in the message's style.
public class BasicChatListItem : ListItem<ChatMessage>
{
    public TextMeshProUGUI MessageLabel;
    public Image Background;

    protected override void OnDataSet(ChatMessage message)
    {
        ChatStyle style = message.Style;
        string text = message.Text;
        string separator = ": ";
        if (style != null)
        {
            text = Decorate(text, style.Bold, style.Italics);
            separator = style.Separator;
            MessageLabel.color = style.ForegroundColor;
            MessageLabel.fontSize = style.FontSize;
            if (Background != null)
            {
                Background.color = style.BackgroundColor;
            }
        }

        if (!string.IsNullOrEmpty(message.Sender))
        {
            string sender = message.Sender;
            if (style != null)
            {
                // The sender gets its own colour as an RGBA hex tag around its bold and italic
                // tags, e.g. "<color=#FF0000FF><b>Host</b></color>".
                sender = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(style.SenderColor), Decorate(sender, style.SenderBold, style.SenderItalics));
            }
            text = sender + separator + text;
        }

        MessageLabel.SetText(text);
    }

    static string Decorate(string text, bool bold, bool italics)
    {
        if (bold)
        {
            text = "<b>" + text + "</b>";
        }
        if (italics)
        {
            // Italics wrap outside bold, so with both set the result is "<i><b>text</b></i>".
            text = "<i>" + text + "</i>";
        }
        return text;
    }
}
