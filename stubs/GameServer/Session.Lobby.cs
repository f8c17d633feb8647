// Stand-in for the game server's lobby and pre-game flows of one client (the lobby itself is Lobby.cs):
// a client going into a mode joins a lobby; its chat is relayed, a host's role list changes and start
// are passed on, repick votes are counted, and in the pre-game the name it asks for is taken or refused.
using System;
using System.IO;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        /// The lobby (or game) the client is in, or null.
        public Lobby Lobby;

        public Listener Listener
        {
            get { return server_; }
        }

        /// Sends a server message to this client (for the lobby and the game, which serve several clients); a client gone gets nothing.
        public void Deliver(ServerMessage type, params byte[] payload)
        {
            try
            {
                Send(type, payload);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        partial void LobbyCreated(int gameModeId, bool isHost)
        {
            LeaveLobby();
            server_.LobbyFor(gameModeId, isHost).Join(this, isHost);
        }

        public void LeaveLobby()
        {
            Lobby lobby = Lobby;
            if (lobby != null) lobby.Leave(this);
        }

        /// [ReturnHome]: out of the lobby or game, back home.
        private void ReturnHome()
        {
            LeaveLobby();
            Send(ServerMessage.ReturnToHome);
        }

        /// [ChatMessage] text
        private void LobbyChat(byte[] message)
        {
            Lobby lobby = Lobby;
            if (lobby != null) lobby.Chat(this, Encoding.UTF8.GetString(message, 1, message.Length - 1));
        }

        /// [AddRole][roleId+1], [RemoveRole][index+1], [StartGame], [Repick]: a lobby's host commands and votes.
        private void LobbyCommand(byte[] message)
        {
            Lobby lobby = Lobby;
            if (lobby == null) return;
            switch ((Client.BaseMessage.MessageType)message[0])
            {
                case Client.BaseMessage.MessageType.AddRole:
                    lobby.AddRole(this, message[1] - 1);
                    break;
                case Client.BaseMessage.MessageType.RemoveRole:
                    lobby.RemoveRole(this, message[1] - 1);
                    break;
                case Client.BaseMessage.MessageType.StartGame:
                    lobby.StartGame(this);
                    break;
                case Client.BaseMessage.MessageType.Repick:
                    lobby.Repick(this);
                    break;
            }
        }

        /// [RequestName] name
        private void RequestName(byte[] message)
        {
            Lobby lobby = Lobby;
            if (lobby != null) lobby.RequestName(this, Texts(message, 1)[0]);
        }
    }
}
