// Stand-in for the game server's handling of one client's actions in a game (the game itself is
// Lobby.Game.cs): its votes and judgements, day and night targets, faction targets, will and death
// notes, whispers, duel choices and taunts. The other special choices (second target, potion, hypnotist,
// forged will) are taken.
using System.Text;
using ClientMessage = Client.BaseMessage.MessageType;

namespace GameServer
{
    public partial class Session
    {
        /// [VoteTarget][position+1], [VoteGuilty], [VoteInnocent], [DayTarget|NightTarget][position+1],
        /// [MafiaTarget][position+1][request+1], [SendLastWill|SendDeathNote|SendJailorDeathNote] text,
        /// [PrivateMessage][position+1] text, [PirateDuelSelection][choice+1], [TauntTarget][position+1][subTarget+1][tauntId+1].
        private void GameAction(byte[] message)
        {
            Lobby lobby = Lobby;
            if (lobby == null) return;
            string text = Encoding.UTF8.GetString(message, 1, message.Length - 1);
            switch ((ClientMessage)message[0])
            {
                case ClientMessage.VoteTarget:
                    lobby.Vote(this, message[1] - 1);
                    break;
                case ClientMessage.VoteGuilty:
                    lobby.Judge(this, Lobby.Guilty);
                    break;
                case ClientMessage.VoteInnocent:
                    lobby.Judge(this, Lobby.Innocent);
                    break;
                case ClientMessage.DayTarget:
                case ClientMessage.NightTarget:
                    lobby.Target(this, message[1] - 1, (ClientMessage)message[0] == ClientMessage.NightTarget);
                    break;
                case ClientMessage.MafiaTarget:
                    lobby.FactionTarget(this, message[1] - 1, message[2] - 1);
                    break;
                case ClientMessage.SendLastWill:
                    lobby.KeepWill(this, text);
                    break;
                case ClientMessage.SendDeathNote:
                case ClientMessage.SendJailorDeathNote:
                    lobby.KeepNote(this, text);
                    break;
                case ClientMessage.PrivateMessage:
                    lobby.Whisper(this, message[1] - 1, Encoding.UTF8.GetString(message, 2, message.Length - 2));
                    break;
                case ClientMessage.PirateDuelSelection:
                    lobby.Duel(this, message[1] - 1);
                    break;
                case ClientMessage.TauntTarget:
                    lobby.Taunt(this, message[1] - 1, message[2] - 1, message[3] - 1);
                    break;
            }
        }
    }
}
