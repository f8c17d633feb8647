/*
 * Base class for chat services: it declares the send operations and exposes each chat event as a
 * public Action field that subclasses fire through the protected Raise methods. Every field starts
 * as an empty lambda, so raising an event with no listener does nothing. Assigning null to a field
 * makes its Raise method throw NullReferenceException. Assigning with = replaces all earlier
 * listeners, while += adds one.
 */
using System;

public abstract class IChatService
{
    public abstract void SendSystemCommand(int command, string data);

    public abstract void SendMessage(string text);
    public abstract void SendPartyMessage(string text);
    public abstract void SendWhisper(int position, string text);

    /// <summary>
    /// Arguments are position, text and source, in the order OnServerChatBoxMessage passes them.
    /// </summary>
    public Action<int, string, int> OnMessageReceived = (a,b,c) => { };
    public Action<ModeratorMessageInfo> OnModeratorMessageReceived = a => { };
    public Action<string> OnSystemMessageReceived = a => { };
    public Action<int> OnDoNotSpam = a => { };
    public Action<string> OnInvalidChatCommand = a => { };
    public Action<int, bool> OnIgnoreStatusChanged = (a,b) => { };
    public Action OnUserVotedRepick = () => { };
    public Action<int, string> OnUserWhispered = (a,b) => { };
    
    protected void RaiseOnMessageReceived(int position, string text, int source)
    {
        OnMessageReceived(position, text, source);
    }
    protected void RaiseOnModeratorMessageReceived(ModeratorMessageInfo moderatorMessageInfo)
    {
        OnModeratorMessageReceived(moderatorMessageInfo);
    }
    protected void RaiseOnSystemMessageReceived(string message)
    {
        OnSystemMessageReceived(message);
    }
    protected void RaiseOnDoNotSpam(int type)
    {
        OnDoNotSpam(type);
    }
    protected void RaiseOnInvalidChatCommand(string command)
    {
        OnInvalidChatCommand(command);
    }
    protected void RaiseOnIgnoreStatusChanged(int position, bool isIgnored)
    {
        OnIgnoreStatusChanged(position, isIgnored);
    }
    protected void RaiseOnUserVotedRepick()
    {
        OnUserVotedRepick();
    }
    protected void RaiseOnUserWhispered(int position, string message)
    {
        OnUserWhispered(position, message);
    }
}
