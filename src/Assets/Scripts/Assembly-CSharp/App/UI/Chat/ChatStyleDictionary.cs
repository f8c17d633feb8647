using System;

/// The chat styles a chat box holds, by name (ChatController.ChatStyles, ChatLogController.ChatStyles).
[Serializable]
public class ChatStyleDictionary : SerializableDictionary<string, ChatStyle>
{
}
