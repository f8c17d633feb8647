/*
 * Holds one chat line: sender, style, an optional position and the text. The text is stored twice,
 * once as given and once with every sprite tag stripped, and both forms are computed once in the
 * constructor. Text chooses between the two on each read from the user's
 * ExtendedPlayerNumbersEnabled setting, so toggling that setting changes what existing messages
 * return.
 */
using System;


public class ChatMessage
{
	public string Sender;
	public ChatStyle Style;
	/// <summary>
	/// Stays -1 unless the position constructor is used.
	/// </summary>
	public int Position = -1;

	public string Text
	{
		get { return GlobalServiceLocator.UserService.Settings.ExtendedPlayerNumbersEnabled ? m_textWithPlayerSpriteTag : m_textWithoutPlayerSpriteTag; }
	}

	// Private variables

	private string m_textWithPlayerSpriteTag;
	private string m_textWithoutPlayerSpriteTag;

	// CONSTRUCTOR

	public ChatMessage() { }

	public ChatMessage(string text, ChatStyle style) {
		this.Style = style;

		this.m_textWithPlayerSpriteTag    = text;
		this.m_textWithoutPlayerSpriteTag = RemovePlayerSpriteTags(text);
	}
	public ChatMessage(string sender, string text, ChatStyle style) {
		this.Sender = sender;
		this.Style = style;

		this.m_textWithPlayerSpriteTag = text;
		this.m_textWithoutPlayerSpriteTag = RemovePlayerSpriteTags(text);
    }

	public ChatMessage(int position, string sender, string text, ChatStyle style)
	{
		this.Position = position;
		this.Sender = sender;
		this.Style = style;

		this.m_textWithPlayerSpriteTag = text;
		this.m_textWithoutPlayerSpriteTag = RemovePlayerSpriteTags(text);
	}

	// MEMBER METHODS

	private string RemovePlayerSpriteTags(string text)
	{
		// Strips each span from "<sprite" to the next ">", so "a<sprite=3>b" becomes "ab"; when no
		// closing ">" follows, everything from the tag on is dropped.
		if (!text.Contains("<sprite"))
			return text;

		string cleanText = text;
		while(cleanText.Contains("<sprite"))
		{
			int indexOfSpriteTag  = cleanText.IndexOf("<sprite", StringComparison.InvariantCultureIgnoreCase);
			int indexOfClosingTag = cleanText.IndexOf(">", indexOfSpriteTag, StringComparison.InvariantCultureIgnoreCase);
			string beforeSprite   = cleanText.Substring(0, indexOfSpriteTag);
			string afterSprite    = (indexOfClosingTag == (cleanText.Length - 1 )|| indexOfClosingTag == -1) ? string.Empty : cleanText.Substring(indexOfClosingTag + 1);
			cleanText             = beforeSprite + afterSprite; // removes <sprite so we can do the while() check again
		}

		return cleanText;
	}
}
