// Stand-in for the game server's lobbies: the ones open or playing, by mode.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public partial class Listener
    {
        private readonly List<Lobby> lobbies_ = new List<Lobby>();

        /// The lobby a client going into a mode joins: the host of a custom game gets a lobby of its own
        /// (or one a party member opened first); anyone else the newest open lobby of the mode, or a new one.
        public Lobby LobbyFor(int mode, bool isHost)
        {
            lock (lobbies_)
            {
                Lobby lobby = lobbies_.LastOrDefault(l => l.Mode == mode && l.IsOpen && !(isHost && l.Custom && l.Host != null));
                if (lobby == null)
                {
                    lobby = new Lobby(mode);
                    lobbies_.Add(lobby);
                }
                return lobby;
            }
        }

        public void RemoveLobby(Lobby lobby)
        {
            lock (lobbies_)
            {
                lobbies_.Remove(lobby);
            }
        }
    }
}
