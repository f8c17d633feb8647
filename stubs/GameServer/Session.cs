// Stand-in for the game server's handling of one client connection: it reads the client's messages
// ([id][payload][0x00], Client.BaseMessage) and answers with server messages ([id][payload][0x00], as the
// client's Server.* parsers read them). Each flow is a partial file beside this one (Session.Login.cs, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClientMessage = Client.BaseMessage.MessageType;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private readonly Listener server_;
        private readonly TcpClient client_;
        private readonly NetworkStream stream_;

        public Session(Listener server, TcpClient client)
        {
            server_ = server;
            client_ = client;
            stream_ = client.GetStream();
        }

        public void Start()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close()
        {
            client_.Close();
        }

        private void Run()
        {
            try
            {
                List<byte> message = new List<byte>();
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream_.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] != 0)
                        {
                            message.Add(buffer[i]);
                        }
                        else if (message.Count > 0)
                        {
                            Handle(message.ToArray());
                            message.Clear();
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
            server_.Remove(this);
        }

        /// One client message: its id, then its payload. Later flows add their cases here.
        private void Handle(byte[] message)
        {
            switch ((ClientMessage)message[0])
            {
                case ClientMessage.Login:
                    Login(message);
                    break;
                case ClientMessage.Ping:
                    break;
                default:
                    Console.WriteLine("Not handled: client message {0}", (ClientMessage)message[0]);
                    break;
            }
        }

        /// The text fields of a client message: after `start`, split on Client.BaseMessage.FieldSeparator.
        private static string[] Texts(byte[] message, int start)
        {
            return Encoding.UTF8.GetString(message, start, message.Length - start).Split((char)Client.BaseMessage.FieldSeparator);
        }

        private void Send(ServerMessage type, params byte[] payload)
        {
            byte[] data = new byte[payload.Length + 2];
            data[0] = (byte)type;
            payload.CopyTo(data, 1);
            lock (stream_)
            {
                stream_.Write(data, 0, data.Length);
            }
        }

        private void Send(ServerMessage type, string text)
        {
            Send(type, Encoding.UTF8.GetBytes(text));
        }
    }
}
