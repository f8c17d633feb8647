/*
 * client_ is the one shared field that decides whose reports count: Connect replaces it,
 * Disconnect clears it, and Post's check at Poll time drops events from any other client. Send and
 * Ping use client_ on the caller's thread, while the reading thread touches only its own captured
 * client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using BMG;

/// A TCP connection to the game server. A background thread connects and reads; each message
/// ends with a 0x00 byte, which is cut off. Events wait in a queue until Poll runs them on the main thread.
public class TCPSocketService : ISocketService
{
    private readonly IServiceLogger logger_;
    private readonly ConcurrentQueue<Action> events_ = new ConcurrentQueue<Action>();
    private TcpClient client_;

    public TCPSocketService(IServiceLogger logger)
    {
        logger_ = logger;
    }

    public override void Connect(string host, int port)
    {
        // Closing the old client first makes that connection's pending and later events fail
        // Post's check.
        Disconnect();
        logger_.LogFormat("Connecting to {0}:{1}", host, port);
        TcpClient client = new TcpClient();
        client_ = client;
        // The thread gets the local client, so it keeps working on its own connection after
        // client_ changes.
        Thread thread = new Thread(() => Run(client, host, port));
        thread.IsBackground = true;
        thread.Start();
    }

    /// Closes the connection quietly: what its thread still reports is dropped.
    public override void Disconnect()
    {
        if (client_ != null)
        {
            client_.Close();
            // Nulling client_ is what drops the old thread's events; Close also ends its blocked
            // Read, and the Lost that follows is dropped too.
            client_ = null;
        }
    }

    public override void Send(byte[] data)
    {
        if (client_ == null || !client_.Connected)
        {
            logger_.LogWarning("Not connected: message dropped.");
            return;
        }
        client_.GetStream().Write(data, 0, data.Length);
    }

    public override bool Ping(byte[] data)
    {
        if (client_ == null || !client_.Connected)
        {
            // False means nothing was sent; true means only that the bytes were written, not that
            // the server answered.
            return false;
        }
        Send(data);
        return true;
    }

    public override void Poll()
    {
        Action action;
        // Events queued while a handler runs also run in this same call, because the loop drains
        // until the queue is empty.
        while (events_.TryDequeue(out action))
        {
            action();
        }
    }

    private void Run(TcpClient client, string host, int port)
    {
        try
        {
            client.Connect(host, port);
        }
        catch (Exception e)
        {
            // A failed connect reports only OnConnectionFailed; no OnDisconnected follows.
            Post(client, () => RaiseOnConnectionFailed(e.Message));
            return;
        }
        Post(client, () =>
        {
            logger_.Log("Connected");
            RaiseOnConnected();
        });

        try
        {
            NetworkStream stream = client.GetStream();
            // message collects bytes across reads, so a split message is joined: reading 41 42 and
            // then 00 43 00 yields [41 42] and [43].
            List<byte> message = new List<byte>();
            byte[] buffer = new byte[4096];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] != 0)
                    {
                        message.Add(buffer[i]);
                    }
                    else if (message.Count > 0)
                    {
                        // Each message gets a fresh array, so clearing message leaves the queued
                        // event's data unchanged.
                        byte[] data = message.ToArray();
                        message.Clear();
                        Post(client, () => RaiseOnMessageReceived(data));
                    }
                }
            }
            // Read returning 0 means the server closed its side; any bytes after the last zero are
            // discarded.
            Lost(client, "The server closed the connection.", string.Empty);
        }
        catch (Exception e)
        {
            Lost(client, e.Message, e.StackTrace ?? string.Empty);
        }
    }

    private void Lost(TcpClient client, string description, string trace)
    {
        Post(client, () =>
        {
            // Clearing client_ before the handlers run drops any further events from this
            // connection and lets the handlers reconnect.
            Disconnect();
            RaiseOnDisconnected(DisconnectReason.NetworkError, description, trace);
        });
    }

    /// Queues an event of one connection for the main thread; dropped if that connection was closed since.
    private void Post(TcpClient client, Action action)
    {
        events_.Enqueue(() =>
        {
            if (client == client_)
            {
                action();
            }
        });
    }
}
