/*
 * Exercises ChatController: posts two sample messages on start and echoes each non-blank
 * submission as a message from "Me".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TestChat : MonoBehaviour
{
    public ChatController chat;

    ChatStyle ChatStyleHeader;
    ChatStyle ChatStyle2;
    ChatStyle ChatStyleNormal;
    ChatStyle ChatStyleRed;

	void Start ()
	{
        chat.OnChatInput      += HandleChatInput;

        // Both lookups need a ChatStyles entry keyed by the empty string.
        chat.AddMessage(new ChatMessage("First", chat.ChatStyles[""]), 1);
		chat.AddMessage(new ChatMessage("Test Sender", "Second", chat.ChatStyles[""]), 0);
	}

	private void HandleChatInput(string text)
	{
		if (string.IsNullOrEmpty(text.Trim()))
		{
			return;
		}
		
		chat.AddMessage(new ChatMessage("Me", text.Trim(), chat.ChatStyles[""]), 0);
	}
}
