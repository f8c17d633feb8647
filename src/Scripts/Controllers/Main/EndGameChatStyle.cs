/*
 * Style keys that are passed with each message to the chat controller to choose its appearance.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameChatStyle
{
    public const string User = "user";
    public const string Moderator = "moderator";
    public const string Server = "server";
    public const string System = "system";
    public const string Error = "error"; 
}
