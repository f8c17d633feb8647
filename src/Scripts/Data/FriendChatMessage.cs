using System;

/// <summary>
/// The container for a Chat Message to be saved for a User's Friend
/// </summary>
public class FriendChatMessage
{
	/// <summary>
	/// Me is 0, so a default Sender value reads as sent by this user.
	/// </summary>
	public enum Sender { Me = 0, Them };

	private FriendChatMessage() { }
	public FriendChatMessage(string message, bool isSelf, System.DateTime time) 
	{ 
		Message = message;
		From = isSelf ? Sender.Me : Sender.Them;
		At = time;
	}
	
	public string Message { get; private set; }
	public Sender From { get; private set; }
	public System.DateTime At { get; private set; }
}
