// Stand-in for the game server's front: accepts the clients' connections on 127.0.0.1, one Session each,
// and keeps what outlives a connection (the accounts by name).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public partial class Listener
    {
        private readonly TcpListener listener_;
        private readonly Dictionary<string, int> accountIds_ = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Session> sessions_ = new List<Session>();

        public Listener(int port)
        {
            listener_ = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener_.LocalEndpoint).Port; }
        }

        public void Start()
        {
            listener_.Start();
            Thread thread = new Thread(Accept);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener_.Stop();
            lock (sessions_)
            {
                foreach (Session session in sessions_)
                {
                    session.Close();
                }
            }
        }

        /// The account id of a user name: the same name always gets the same id.
        public int AccountId(string username)
        {
            lock (accountIds_)
            {
                int id;
                if (!accountIds_.TryGetValue(username, out id))
                {
                    id = 1000 + accountIds_.Count;
                    accountIds_[username] = id;
                }
                return id;
            }
        }

        /// Whether a name is free for that account: no other account has it.
        public bool IsNameFree(string username, int accountId)
        {
            lock (accountIds_)
            {
                int id;
                return !accountIds_.TryGetValue(username, out id) || id == accountId;
            }
        }

        /// The account's name changes: the new name gets its id, and the old one is free.
        public void Rename(string oldName, string newName)
        {
            lock (accountIds_)
            {
                accountIds_[newName] = accountIds_[oldName];
                accountIds_.Remove(oldName);
            }
        }

        public void Remove(Session session)
        {
            session.LeaveLobby();
            lock (sessions_)
            {
                sessions_.Remove(session);
            }
            session.GoOffline();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    Session session = new Session(this, listener_.AcceptTcpClient());
                    lock (sessions_)
                    {
                        sessions_.Add(session);
                    }
                    session.Start();
                }
            }
            catch (SocketException)
            {
                // Stop() ends the accepting.
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
