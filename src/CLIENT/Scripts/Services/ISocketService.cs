/*
 * Subclasses implement the abstract calls and report only through the protected Raise methods,
 * each of which skips the call when no handler is subscribed. OnMessageReceived carries one
 * message per array, and OnDisconnected's arguments come in the order reason, description, stack
 * trace.
 */
using System;

/// The byte transport under the network service: one byte[] per message, events raised on the main thread.
public abstract class ISocketService
{
    public event Action<byte[]> OnMessageReceived;
    public event Action OnConnected;
    public event Action<string> OnConnectionFailed;
    public event Action<DisconnectReason, string, string> OnDisconnected;

    public abstract void Connect(string host, int port);
    public abstract void Disconnect();
    public abstract void Send(byte[] data);
    /// <summary>
    /// Unlike Send, this returns a bool; the TCP implementation returns false, without sending,
    /// when not connected.
    /// </summary>
    public abstract bool Ping(byte[] data);
    public abstract void Poll();

    protected void RaiseOnMessageReceived(byte[] data)
    {
        if (OnMessageReceived != null) OnMessageReceived(data);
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
}
