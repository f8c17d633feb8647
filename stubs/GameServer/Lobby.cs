// Stand-in for a lobby on the game server and the pre-game that follows it: the mode, the users by
// position (a client's session, or a named seat-holder in a seat no client holds), the host of a custom
// lobby, its role list, the repick votes and the start countdown; then the names picked and the roles
// dealt. A lobby of a fixed mode fills with seat-holders FillSeconds after a client joins, then starts.
// The game continues from BeginGame, once the role reveal is over.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Lobby
    {
        private const byte No = 1, Yes = 2;
        public const int MaxNameLength = 16;
        public const int NameChosenStringId = 100;
        public const int NameTaken = 0, NameInvalid = 1;
        private static readonly string[] SeatHolderNames = { "Abigail", "Bridget", "Cotton", "Deodat", "Elizabeth", "Francis", "Giles", "Hannah", "Increase", "Jonathan", "Martha", "Rebecca", "Samuel", "Tituba", "Wilmot" };

        /// Seconds before a fixed mode's lobby fills with seat-holders; the mode's timings are multiplied by TimeScale.
        public static double FillSeconds = 20, TimeScale = 1;

        public class Seat
        {
            public Session Session;
            public string Name;
            public string GameName;
            public int RoleId = -1;
        }

        public readonly int Mode;
        public readonly bool Custom;
        public readonly List<Seat> Seats = new List<Seat>();
        public readonly List<int> CustomRoles = new List<int>();
        public readonly HashSet<Seat> RepickVotes = new HashSet<Seat>();
        public Seat Host;
        public bool Starting, InGame, PickingNames;
        /// The game's role list as the players see it (random roles not dealt yet).
        public List<int> RoleList;
        private Timer timer_;
        private int step_;
        private readonly Random random_ = new Random();

        public Lobby(int mode)
        {
            Mode = mode;
            Custom = Rules.IsCustom(mode);
        }

        public bool IsOpen
        {
            get { return !Starting && !InGame && Seats.Count < Rules.MaximumPlayers(Mode); }
        }

        public int PositionOf(Session session)
        {
            return Seats.FindIndex(s => s.Session == session);
        }

        public void ToAll(ServerMessage type, params byte[] payload)
        {
            ToAll(null, type, payload);
        }

        /// To every client in the lobby but one.
        public void ToAll(Session except, ServerMessage type, params byte[] payload)
        {
            foreach (Seat seat in Seats)
            {
                if (seat.Session != null && seat.Session != except) seat.Session.Deliver(type, payload);
            }
        }

        private static byte[] With(byte[] head, string text)
        {
            return head.Concat(Encoding.UTF8.GetBytes(text)).ToArray();
        }

        private byte[] Joined(Seat seat, bool isMe)
        {
            int position = Seats.IndexOf(seat);
            return With(new[] { seat == Host ? Yes : No, isMe ? Yes : No, (byte)(position + 1), (byte)1 }, seat.Name);
        }

        /// A client joins: it is told of everyone there and of the custom role list; the others of it.
        public void Join(Session session, bool isHost)
        {
            lock (this)
            {
                Seat seat = new Seat { Session = session, Name = session.Username };
                Seats.Add(seat);
                session.Lobby = this;
                if (Custom && (isHost || Host == null)) Host = seat;
                foreach (Seat other in Seats)
                {
                    session.Deliver(ServerMessage.UserJoinedGame, Joined(other, other == seat));
                }
                ToAll(session, ServerMessage.UserJoinedGame, Joined(seat, false));
                foreach (int role in CustomRoles)
                {
                    session.Deliver(ServerMessage.HostClickedAdd, (byte)(role + 1));
                }
                if (!Custom) Schedule(FillSeconds, FillAndStart);
            }
        }

        /// A client leaves: in the lobby its seat goes (a start under way is cancelled, a new host is
        /// set); in the game its seat stays, held by no one.
        public void Leave(Session session)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position < 0) return;
                Seat seat = Seats[position];
                session.Lobby = null;
                if (InGame)
                {
                    seat.Session = null;
                }
                else
                {
                    Seats.RemoveAt(position);
                    RepickVotes.Remove(seat);
                    ToAll(ServerMessage.UserLeftGame, Yes, (byte)(position + 1));
                    if (Starting)
                    {
                        Starting = false;
                        Schedule(-1, null);
                        ToAll(ServerMessage.CancelStart);
                    }
                    if (seat == Host)
                    {
                        Host = Seats.FirstOrDefault(s => s.Session != null);
                        if (Host != null) NewHost(null);
                    }
                }
                if (!Seats.Any(s => s.Session != null))
                {
                    Schedule(-1, null);
                    session.Listener.RemoveLobby(this);
                }
            }
        }

        private void NewHost(Seat old)
        {
            if (old != null && old.Session != null) old.Session.Deliver(ServerMessage.NoLongerHost);
            Host.Session.Deliver(ServerMessage.SetHost);
            ToAll(ServerMessage.AssignNewHost, (byte)(Seats.IndexOf(Host) + 1));
        }

        public void Chat(Session session, string text)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position < 0 || text.Trim().Length == 0) return;
                ToAll(ServerMessage.ChatBoxMessage, With(new[] { (byte)(position + 1), (byte)(position + 1) }, text));
            }
        }

        public void AddRole(Session session, int roleId)
        {
            lock (this)
            {
                if (!IsHostEditing(session) || CustomRoles.Count >= Rules.MaximumPlayers(Mode)) return;
                CustomRoles.Add(roleId);
                ToAll(session, ServerMessage.HostClickedAdd, (byte)(roleId + 1));
            }
        }

        public void RemoveRole(Session session, int index)
        {
            lock (this)
            {
                if (!IsHostEditing(session) || index < 0 || index >= CustomRoles.Count) return;
                CustomRoles.RemoveAt(index);
                ToAll(session, ServerMessage.HostClickedRemove, (byte)(index + 1));
            }
        }

        private bool IsHostEditing(Session session)
        {
            return Custom && Host != null && Host.Session == session && !Starting && !InGame;
        }

        public void StartGame(Session session)
        {
            lock (this)
            {
                if (IsHostEditing(session)) BeginCountdown();
            }
        }

        /// A vote to repick the host: when more than half of the others voted, the next user hosts.
        public void Repick(Session session)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (!Custom || InGame || Host == null || position < 0 || Seats[position] == Host) return;
                RepickVotes.Add(Seats[position]);
                int needed = (Seats.Count(s => s != Host && s.Session != null) / 2 + 1) - RepickVotes.Count;
                if (needed > 0)
                {
                    ToAll(ServerMessage.VotedRepickHost, (byte)(needed + 1));
                    return;
                }
                RepickVotes.Clear();
                Seat old = Host;
                int at = Seats.IndexOf(old);
                Host = Enumerable.Range(1, Seats.Count).Select(i => Seats[(at + i) % Seats.Count]).First(s => s != old && s.Session != null);
                NewHost(old);
            }
        }

        private void BeginCountdown()
        {
            Starting = true;
            ToAll(ServerMessage.HostClickedStart);
            Schedule(Seconds("lobby_start"), StartPreGame);
        }

        private void FillAndStart()
        {
            if (Starting || InGame) return;
            for (int i = 0; Seats.Count < Rules.MaximumPlayers(Mode) && i < SeatHolderNames.Length; i++)
            {
                if (Seats.Any(s => s.Name.Equals(SeatHolderNames[i], StringComparison.OrdinalIgnoreCase))) continue;
                Seat holder = new Seat { Name = SeatHolderNames[i] };
                Seats.Add(holder);
                ToAll(ServerMessage.UserJoinedGame, Joined(holder, false));
            }
            BeginCountdown();
        }

        /// Seconds of a timing of the mode, scaled.
        private double Seconds(string timing)
        {
            return Rules.Timing(Mode, timing) * TimeScale;
        }

        /// Runs `then` under the lobby's lock after that many seconds, in place of what was scheduled; -1 only cancels.
        private void Schedule(double seconds, Action then)
        {
            int step = ++step_;
            if (timer_ != null) timer_.Dispose();
            timer_ = null;
            if (seconds < 0) return;
            timer_ = new Timer(_ =>
            {
                lock (this)
                {
                    if (step == step_) then();
                }
            }, null, (int)(seconds * 1000), Timeout.Infinite);
        }

        /// The pre-game: every seat is filled, the clients are told to pick names and get the seats' customizations.
        private void StartPreGame()
        {
            Starting = false;
            InGame = PickingNames = true;
            RoleList = Custom ? new List<int>(CustomRoles) : Rules.RoleList(Mode);
            for (int i = 0; Seats.Count < RoleList.Count && i < SeatHolderNames.Length; i++)
            {
                if (!Seats.Any(s => s.Name.Equals(SeatHolderNames[i], StringComparison.OrdinalIgnoreCase))) Seats.Add(new Seat { Name = SeatHolderNames[i] });
            }
            while (RoleList.Count < Seats.Count) RoleList.Add(45);
            ToAll(ServerMessage.PickNames, (byte)(Mode + 1));
            byte[] pairs = Enumerable.Range(0, Seats.Count).SelectMany(p => new[] { (byte)(p + 1), (byte)(p % 3 + 1) }).ToArray();
            ToAll(ServerMessage.CharactersChosen, pairs);
            ToAll(ServerMessage.HousesChosen, pairs);
            ToAll(ServerMessage.DeathAnimationsChosen, Enumerable.Range(0, Seats.Count).SelectMany(p => new[] { (byte)(p + 1), (byte)1 }).ToArray());
            ToAll(ServerMessage.PetsChosen, pairs);
            Schedule(Seconds("pick_names"), EndPickNames);
        }

        /// A name asked for in the pre-game: refused when invalid or taken, else told to everyone.
        public void RequestName(Session session, string name)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (!PickingNames || position < 0) return;
                name = name.Trim();
                if (name.Length == 0 || name.Length > MaxNameLength || !name.All(c => char.IsLetter(c) || c == ' '))
                {
                    session.Deliver(ServerMessage.InvalidName, (byte)(NameInvalid + 1));
                    return;
                }
                if (Seats.Any(s => s != Seats[position] && name.Equals(s.GameName, StringComparison.OrdinalIgnoreCase)))
                {
                    session.Deliver(ServerMessage.InvalidName, (byte)(NameTaken + 1));
                    return;
                }
                Seats[position].GameName = name;
                ToAll(ServerMessage.UserChosenName, With(new[] { (byte)(NameChosenStringId + 1), (byte)(position + 1) }, name));
                if (Seats.All(s => s.Session == null || s.GameName != null)) Schedule(0, EndPickNames);
            }
        }

        /// Names are final (a seat without one gets its lobby name), the roles are dealt and revealed.
        private void EndPickNames()
        {
            PickingNames = false;
            foreach (Seat seat in Seats.Where(s => s.GameName == null))
            {
                seat.GameName = Seats.Any(s => seat.Name.Equals(s.GameName, StringComparison.OrdinalIgnoreCase)) ? seat.Name + Seats.IndexOf(seat) : seat.Name;
            }
            for (int p = 0; p < Seats.Count; p++)
            {
                ToAll(ServerMessage.NamesAndPositions, With(new[] { (byte)(p + 1) }, Seats[p].GameName));
            }
            List<int> dealt = RoleList.Select(id => Rules.RandomList(id) is List<int> from ? from[random_.Next(from.Count)] : id).OrderBy(_ => random_.Next()).ToList();
            for (int p = 0; p < Seats.Count; p++) Seats[p].RoleId = dealt[p] = Seats[p].Session?.ChosenRoleId ?? dealt[p];
            string lots = string.Join("*", dealt.Distinct().Select(id => string.Format("{0},{1},{2}", id, 10 * dealt.Count, 10 * dealt.Count(d => d == id))));
            ToAll(ServerMessage.RoleLotsInfo, Encoding.UTF8.GetBytes(lots));
            for (int p = 0; p < Seats.Count; p++)
            {
                if (Seats[p].Session == null) continue;
                List<byte> role = new List<byte> { (byte)(Seats[p].RoleId + 1), (byte)(p + 1) };
                int target = GoalTarget(p);
                if (target >= 0) role.Add((byte)(target + 1));
                Seats[p].Session.Deliver(ServerMessage.RoleAndPosition, role.ToArray());
            }
            ToAll(ServerMessage.RoleList, RoleList.Select(id => (byte)(id + 1)).ToArray());
            Schedule(Seconds("role_info"), () => BeginGame());
        }

        /// An Executioner's target is a Town member; a Guardian Angel's anyone else.
        private int GoalTarget(int position)
        {
            int role = Seats[position].RoleId;
            if (role != 26 && role != 54) return -1;
            return Enumerable.Range(0, Seats.Count).Where(p => p != position && (role == 54 || Rules.Faction(Seats[p].RoleId) == 1)).DefaultIfEmpty(-1).First();
        }

        /// The game's first phase follows the role reveal (the game flow writes it; called under the lobby's lock).
        partial void BeginGame();
    }
}
