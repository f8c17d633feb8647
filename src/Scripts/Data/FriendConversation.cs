using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Contains a container for a conversation between Friends.
/// </summary>
public class FriendConversation
{
	/// <summary>
	/// Adds the message.
	/// </summary>
	/// <param name="message">Message.</param>
	public void AddMessage(FriendChatMessage message)
	{
		// Messages keep insertion order; nothing here sorts them by At.
		Messages.Add(message);
	}
	
	/// <summary>
	/// Returns a read-only copy of the messages, so that later additions or deletions
	/// do not change the collection handed out.
	/// </summary>
	/// <returns>The messages.</returns>
	public ReadOnlyCollection<FriendChatMessage> GetMessages()
	{
		return new ReadOnlyCollection<FriendChatMessage>(new List<FriendChatMessage>(Messages));
	}

	/// <summary>
	/// Subclasses reach this list directly. Other callers only get the copies from GetMessages.
	/// </summary>
	protected List<FriendChatMessage> Messages = new List<FriendChatMessage>();
}
