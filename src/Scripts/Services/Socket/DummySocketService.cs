/*
 * Implements the socket service with no network at all. Connect, Disconnect, Send and Poll do
 * nothing, and Ping always reports true. The constructor starts a coroutine on a new GameObject
 * that raises a one-byte LoadHomePage message every second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DummySocketService : ISocketService
{
    WorkerComponent worker_;

    public DummySocketService()
    {
        GameObject obj = new GameObject("DummySocketService");
        this.worker_ = obj.AddComponent<WorkerComponent>();
        // DontDestroyOnLoad applies to the component's GameObject, so the coroutine keeps running
        // across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(this.worker_);
        this.worker_.StartCoroutine(this.SendLoadHomePage());
    }

    public override void Connect(string host, int port)
    {
    }

    public override void Disconnect()
    {
    }

    public IEnumerator SendLoadHomePage()
    {
        // The loop never exits; it ends only when the coroutine is stopped or its GameObject is
        // destroyed.
        while(true)
        {
            yield return new WaitForSeconds(1.0f);
            byte[] data = new byte[1];
            data[0] = (byte)Server.MessageType.LoadHomePage;
            this.RaiseOnMessageReceived(data);
        }
    }

    public override void Send(byte[] data)
    {
    }

    public override bool Ping(byte[] data)
    {
        return true;
    }

    public override void Poll()
    {
    }
}
