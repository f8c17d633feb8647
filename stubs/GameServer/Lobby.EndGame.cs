// Stand-in for the end of a game and the end-game lobby that follows it. After the last day (Days, from
// the command line) the side with the most living seats wins, a tie for most is a draw; every client
// hears who won, then gets its results and the after-game screen (Session.EndGame.cs), and a winner is
// offered to share the win. The end-game lobby relays its chat and tells who leaves, until
// EndGameSeconds have passed: then everyone still there goes home.
using System.Collections.Generic;
using System.Linq;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Lobby
    {
        public const int Win = 0, Loss = 1, Draw = 2; // EndGameResult
        public const int MemberJoined = 0, MemberLeft = 1; // EndGamePartyMemberStatus
        public const int DrawGroup = 8;
        // The winning group of each faction (none, Town, Mafia, Coven, Vampire, Neutral), as GameRules.xml numbers them.
        private static readonly int[] FactionGroups = { 0, 1, 2, 7, 6, 0 };

        /// Days a game lasts; seconds the end-game lobby stays open.
        public static int Days = 1, EndGameSeconds = 100;

        public bool GameOver;

        /// The group a role wins with: a neutral killer's own, else its faction's; 0 for none.
        public static int WinningGroup(int roleId)
        {
            switch (roleId)
            {
                case 28: return 3; // Serial Killer
                case 25: return 4; // Arsonist
                case 31: return 5; // Werewolf
                case 32: return 7; // Witch
            }
            return FactionGroups[Rules.Faction(roleId)];
        }

        /// The group with the most living seats, or a draw when none or several have the most.
        public int Winner()
        {
            var sizes = Seats.Where((s, p) => !Dead.Contains(p)).Select(s => WinningGroup(s.RoleId)).Where(g => g > 0).GroupBy(g => g)
                .Select(g => new { Group = g.Key, Count = g.Count() }).OrderByDescending(g => g.Count).ToList();
            return sizes.Count == 0 || (sizes.Count > 1 && sizes[0].Count == sizes[1].Count) ? DrawGroup : sizes[0].Group;
        }

        /// The game is over: called by the game flow under the lobby's lock after the last day.
        public void EndGame()
        {
            GameOver = true;
            int winner = Winner();
            IEnumerable<byte> winners = Enumerable.Range(0, Seats.Count).Where(p => WinningGroup(Seats[p].RoleId) == winner).Select(p => (byte)(p + 1));
            ToAll(ServerMessage.SomeoneHasWon, new[] { (byte)winner }.Concat(winners).ToArray());
            Schedule(Seconds("game_over"), ShowResults);
        }

        /// Each client's results and the after-game screen: position,name,account,status,role per seat.
        private void ShowResults()
        {
            int winner = Winner();
            string players = string.Join("*", Seats.Select((s, p) => string.Join(",", p, s.GameName, s.Name, s.Session == null ? MemberLeft : MemberJoined, s.RoleId)));
            foreach (Seat seat in Seats.Where(s => s.Session != null))
            {
                int result = winner == DrawGroup ? Draw : WinningGroup(seat.RoleId) == winner ? Win : Loss;
                seat.Session.GameFinished(Mode, result, winner, players);
            }
            Schedule(TimeScale, () => ShareWin(winner));
        }

        /// A moment later, when the end-game screen is up, each winner is offered to share the win.
        private void ShareWin(int winner)
        {
            foreach (Seat seat in Seats.Where(s => s.Session != null && WinningGroup(s.RoleId) == winner))
            {
                seat.Session.Deliver(ServerMessage.FacebookShareWin, (byte)(winner + 1));
            }
            Schedule((EndGameSeconds - 1) * TimeScale, CloseEndGame);
        }

        /// [ChatMessage] in the end-game lobby, to everyone there.
        public void EndGameChat(Session session, string text)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position >= 0 && text.Trim().Length > 0) ToAll(ServerMessage.AfterGameScreenChat, With(new[] { (byte)(position + 1) }, text));
            }
        }

        /// A client leaves the end-game lobby: the others see it has left.
        public void LeaveEndGame(Session session)
        {
            lock (this)
            {
                int position = PositionOf(session);
                Leave(session);
                if (position >= 0) ToAll(ServerMessage.AfterGameScreenUserInfo, (byte)(position + 1), (byte)(MemberLeft + 1));
            }
        }

        private void CloseEndGame()
        {
            foreach (Seat seat in Seats.Where(s => s.Session != null).ToList())
            {
                Session session = seat.Session;
                Leave(session);
                session.Deliver(ServerMessage.ReturnToHome);
            }
        }
    }
}
