// Stand-in for the game server's end of a game for one client (the lobby's side is Lobby.EndGame.cs): the
// merit points it earned and, in the ranked mode, its record and rating change go out before the after-game
// screen. In the end-game lobby its chat is relayed, leaving takes it home, and a report against a player
// is taken.
using System;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const int RankedMode = 6; // as the login's RankedInfo
        private const int WinMeritPoints = 20, GameMeritPoints = 10, RatingStep = 25;
        // A new player's rating in the ranked mode is placed just under the second tier (1200).
        private const int PlacedRating = 1180;

        private int won_, lost_, drawn_;
        private int rating_ = PlacedRating, seasonHigh_;

        /// The game is over for this client: the merit points it earned, its ranked record, then the after-game
        /// screen (the client counts a casual game in its statistics itself).
        public void GameFinished(int mode, int result, int winner, string players)
        {
            int earned = result == Lobby.Win ? WinMeritPoints : GameMeritPoints;
            Account account = Data;
            lock (account)
            {
                account.MeritPoints += earned;
                Send(ServerMessage.UpdateMeritPoints, account.MeritPoints.ToString());
            }

            int change = 0;
            if (mode == RankedMode)
            {
                won_ += result == Lobby.Win ? 1 : 0;
                lost_ += result == Lobby.Loss ? 1 : 0;
                drawn_ += result == Lobby.Draw ? 1 : 0;
                change = result == Lobby.Win ? RatingStep : result == Lobby.Loss ? -RatingStep : 0;
                rating_ += change;
                seasonHigh_ = Math.Max(seasonHigh_, rating_);
                // mode, practice games, career W/L/D/leaves/high, season, offseason, placements, season W/L/D/leaves/high/rating
                Send(ServerMessage.RankedInfo, string.Format("{0},0,{1},{2},{3},0,{4},1,0,10,{1},{2},{3},0,{4},{5}",
                    mode, won_, lost_, drawn_, seasonHigh_, rating_));
            }
            Send(ServerMessage.AfterGameScreenData, string.Format("{0},{1},{2},{3},{4},{5}*{6}",
                mode, change, Lobby.EndGameSeconds, result, earned, winner, players));
        }

        /// [ChatMessage] text in an end-game lobby; false when the client is not in one.
        private bool EndGameChat(byte[] message)
        {
            Lobby lobby = Lobby;
            if (lobby == null || !lobby.GameOver) return false;
            lobby.EndGameChat(this, Encoding.UTF8.GetString(message, 1, message.Length - 1));
            return true;
        }

        /// [LeaveGame]: out of the end-game lobby, back home.
        private void LeaveEndGame()
        {
            Lobby lobby = Lobby;
            if (lobby != null) lobby.LeaveEndGame(this);
            Send(ServerMessage.ReturnToHome);
        }

        /// [SendReport][position+1][reason+1] description
        private void Report(byte[] message)
        {
            Console.WriteLine("{0} reports position {1} (reason {2}): {3}", Username, message[1] - 1, message[2] - 1, Encoding.UTF8.GetString(message, 3, message.Length - 3));
        }
    }
}
