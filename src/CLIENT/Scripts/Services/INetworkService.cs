using System;
using System.Collections.Generic;
using Server;

/// The client's link to the game server: it sends client messages, and hands each server
/// message to the handlers registered for its type, then to OnAnyMessage.
public abstract class INetworkService
{
    public SharedInfoProfile Profile { get; set; }
    public InternetReachabilityVerifier.Status NetworkStatus { get; set; }
    public Action<Server.BaseMessage> OnAnyMessage = (message) => { };

    public event Action OnConnected;
    public event Action<string> OnConnectionFailed;
    public event Action<DisconnectReason, string, string> OnDisconnected;
    public event Action OnClientConnectionLost;

    protected string host_;
    protected int port_;
    protected Dictionary<MessageType, Action<Server.BaseMessage>> OnMessage = new Dictionary<MessageType, Action<Server.BaseMessage>>();

    public abstract void Connect();
    public abstract void Disconnect();
    public abstract void Poll();
    public abstract void Ping();
    public abstract void SendMessage(Client.BaseMessage msg);
    public abstract bool VerifySocketConnection();
    public abstract List<Server.BaseMessage> GetReceivedMessages();

    /// Adds a handler for one message type; a type may have several.
    public void RegisterCallback(MessageType type, Action<Server.BaseMessage> callback)
    {
        Action<Server.BaseMessage> handlers;
        OnMessage.TryGetValue(type, out handlers);
        OnMessage[type] = handlers + callback;
    }

    protected void RaiseOnConnected()
    {
        if (OnConnected != null) OnConnected();
    }

    protected void RaiseOnConnectionFailed(string error)
    {
        if (OnConnectionFailed != null) OnConnectionFailed(error);
    }

    protected void RaiseOnDisconnected(DisconnectReason reason, string description, string trace)
    {
        if (OnDisconnected != null) OnDisconnected(reason, description, trace);
    }

    protected void RaiseOnClientConnectionLost()
    {
        if (OnClientConnectionLost != null) OnClientConnectionLost();
    }
}
