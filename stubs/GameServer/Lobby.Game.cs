// Stand-in for the game itself, after the role reveal: the phases in order on the mode's timing profile
// (first day, then night, day, discussion, voting, defense, judgement, last words), ending after the last
// voting day (Days) with EndGame. It answers the clients' actions with what they wait for and decides
// nothing else: seats no client holds do not act; a player goes on trial when more than half of the
// living clients vote for them, and is lynched when more of them judge guilty than innocent; a Jailor's
// prisoner dies when executed; both sides of a Pirate's duel hear the choices made; a Mayor's reveal is
// told to all. A will and a death note are kept and told at death.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Lobby
    {
        // Role ids (the client's RoleId / CustomGameSetup.Role) and a killer id (GameRules.xml Killers).
        public const int Jailor = 4, Mayor = 6, Pirate = 55, PotionMaster = 57, JailorKiller = 4;
        public const int NoTarget = 29, Guilty = 1, Innocent = 2;

        public int Day, Night, OnTrial = -1;
        public bool Voting, Judging;
        public readonly HashSet<int> Dead = new HashSet<int>();
        public readonly Dictionary<int, int> Votes = new Dictionary<int, int>();
        public readonly Dictionary<int, int> Verdicts = new Dictionary<int, int>();
        public readonly Dictionary<int, int> DayTargets = new Dictionary<int, int>();
        public readonly Dictionary<int, int> NightTargets = new Dictionary<int, int>();
        public readonly Dictionary<int, int> DuelChoices = new Dictionary<int, int>();
        public readonly Dictionary<int, string> Wills = new Dictionary<int, string>();
        public readonly Dictionary<int, string> Notes = new Dictionary<int, string>();
        /// Who killed whom (victim -> killer), for the killer's death note.
        private readonly Dictionary<int, int> killers_ = new Dictionary<int, int>();
        private int trialsLeft_, votingLeft_;
        private System.DateTime votingSince_;

        private bool IsAlive(int position)
        {
            return position >= 0 && position < Seats.Count && !Dead.Contains(position);
        }

        private IEnumerable<int> LivingClients()
        {
            return Enumerable.Range(0, Seats.Count).Where(p => Seats[p].Session != null && IsAlive(p));
        }

        partial void BeginGame()
        {
            Day = 1;
            ToAll(ServerMessage.FirstDayTransition);
            Schedule(Seconds("first_day_transition"), () =>
            {
                ToAll(ServerMessage.StartFirstDay);
                Schedule(Seconds("first_day"), NightTransition);
            });
        }

        private void NightTransition()
        {
            ToAll(ServerMessage.StartNightTransition);
            Schedule(Seconds("night_transition"), StartNight);
        }

        /// The night: a Jailor's prisoner (and that the Jailor may execute) and a Pirate's duel are told to both sides, a Potion Master hears its potions are ready (before the night starts, as the client queues them for it).
        private void StartNight()
        {
            Night++;
            NightTargets.Clear();
            foreach (var day in DayTargets.Where(d => IsAlive(d.Key) && IsAlive(d.Value)))
            {
                Session own = Seats[day.Key].Session, other = Seats[day.Value].Session;
                if (Seats[day.Key].RoleId == Jailor)
                {
                    own?.Deliver(ServerMessage.HowManyAbilitiesLeft, 2);
                    own?.Deliver(ServerMessage.JailedTarget, (byte)(day.Value + 1), No);
                    other?.Deliver(ServerMessage.BeingJailed);
                }
                else if (Seats[day.Key].RoleId == Pirate)
                {
                    own?.Deliver(ServerMessage.DuelTarget, (byte)(day.Value + 1));
                    other?.Deliver(ServerMessage.PirateDuel);
                }
            }
            foreach (int p in LivingClients().Where(p => Seats[p].RoleId == PotionMaster))
            {
                Seats[p].Session.Deliver(ServerMessage.PotionMasterPotions, 1, 1, 1);
            }
            ToAll(ServerMessage.StartNight);
            Schedule(Seconds("night"), DayTransition);
        }

        /// Dawn: both sides of a duel hear the choices made, the prisoners their Jailor executed are dead,
        /// then each death is told in turn.
        private void DayTransition()
        {
            Day++;
            foreach (var duel in DayTargets.Where(d => Seats[d.Key].RoleId == Pirate && IsAlive(d.Key) && IsAlive(d.Value)))
            {
                byte[] outcome = { (byte)(Choice(duel.Key) + 1), (byte)(Choice(duel.Value) + 1) };
                Seats[duel.Key].Session?.Deliver(ServerMessage.PirateDuelOutcome, outcome);
                Seats[duel.Value].Session?.Deliver(ServerMessage.PirateDuelOutcome, outcome);
            }
            DuelChoices.Clear();
            List<int> executed = DayTargets.Where(d => Seats[d.Key].RoleId == Jailor && IsAlive(d.Key) && IsAlive(d.Value)
                && NightTargets.TryGetValue(d.Key, out int t) && t == d.Value).Select(d => d.Value).ToList();
            foreach (int prisoner in executed) killers_[prisoner] = DayTargets.First(d => d.Value == prisoner).Key;
            DayTargets.Clear();
            ToAll(ServerMessage.StartDayTransition, executed.Select(p => (byte)(p + 1)).ToArray());
            Schedule(Seconds("start_day_transition"), () =>
            {
                ToAll(ServerMessage.StartDay);
                TellDeaths(executed, false, new[] { (byte)(JailorKiller + 1) }, Discussion);
            });
        }

        /// Each death in turn: who died and how, the will, the killer's death note; the dead are told they died.
        private void TellDeaths(List<int> deaths, bool lynched, byte[] how, System.Action then)
        {
            if (deaths.Count == 0)
            {
                then();
                return;
            }
            int p = deaths[0];
            Dead.Add(p);
            ToAll(ServerMessage.WhoDiedAndHow, new[] { (byte)(p + 1), (byte)(Seats[p].RoleId + 1), lynched ? Yes : No }.Concat(how).ToArray());
            string will = Wills.TryGetValue(p, out string w) ? w : "";
            ToAll(ServerMessage.TellLastWill, With(new[] { (byte)(p + 1), will.Length > 0 ? Yes : No }, will));
            if (killers_.TryGetValue(p, out int killer) && Notes.TryGetValue(killer, out string note) && note.Length > 0)
            {
                if (Seats[killer].RoleId == Jailor) ToAll(ServerMessage.JailorDeathNote, (byte)(p + 1), (byte)(int.Parse(note) + 1));
                else ToAll(ServerMessage.DeathNote, With(new[] { (byte)(p + 1) }, note));
            }
            Seats[p].Session?.Deliver(ServerMessage.UserDied);
            double notice = Seconds("notice_who_died") + Seconds("notice_last_will") + Seconds("notice_death_note") + Seconds("notice_role_reveal") + 6 * TimeScale;
            Schedule(notice, () => TellDeaths(deaths.Skip(1).ToList(), lynched, how, then));
        }

        private void Discussion()
        {
            ToAll(ServerMessage.StartDiscussion);
            trialsLeft_ = Rules.TrialCount(Mode);
            votingLeft_ = Rules.Timing(Mode, "voting");
            Schedule(Seconds("discussion"), StartVoting);
        }

        private void StartVoting()
        {
            Voting = true;
            votingSince_ = System.DateTime.UtcNow;
            Votes.Clear();
            ToAll(ServerMessage.StartVoting, (byte)votingLeft_);
            Schedule(votingLeft_ * TimeScale, EndOfDay);
        }

        /// A vote for a player, the same vote again takes it back; more than half of the living clients put them on trial.
        public void Vote(Session session, int target)
        {
            lock (this)
            {
                int voter = PositionOf(session);
                if (!Voting || !IsAlive(voter) || !IsAlive(target) || voter == target) return;
                if (Votes.TryGetValue(voter, out int previous))
                {
                    Votes.Remove(voter);
                    if (previous == target)
                    {
                        ToAll(ServerMessage.UserCanceledVote, (byte)(voter + 1), (byte)(target + 1), 2);
                        return;
                    }
                    ToAll(ServerMessage.UserChangedVote, (byte)(voter + 1), (byte)(previous + 1), (byte)(target + 1), 2);
                }
                else
                {
                    ToAll(ServerMessage.UserVoted, (byte)(voter + 1), (byte)(target + 1), 2);
                }
                Votes[voter] = target;
                if (Votes.Values.Count(v => v == target) > LivingClients().Count() / 2) Trial(target);
            }
        }

        private void Trial(int position)
        {
            Voting = false;
            votingLeft_ -= (int)((System.DateTime.UtcNow - votingSince_).TotalSeconds / TimeScale);
            OnTrial = position;
            ToAll(ServerMessage.StartDefenseTransition, (byte)(position + 1));
            Schedule(Seconds("defense_transition"), () =>
            {
                ToAll(ServerMessage.StartDefense);
                Schedule(Seconds("defense"), () =>
                {
                    Judging = true;
                    Verdicts.Clear();
                    ToAll(ServerMessage.StartJudgement);
                    Schedule(Seconds("judgement"), Verdict);
                });
            });
        }

        /// A judgement: the first is told, a different one changes it, the same one again takes it back.
        public void Judge(Session session, int verdict)
        {
            lock (this)
            {
                int judge = PositionOf(session);
                if (!Judging || !IsAlive(judge) || judge == OnTrial) return;
                if (!Verdicts.TryGetValue(judge, out int previous))
                {
                    Verdicts[judge] = verdict;
                    ToAll(ServerMessage.JudgementVoted, (byte)(judge + 1));
                }
                else if (previous == verdict)
                {
                    Verdicts.Remove(judge);
                    ToAll(ServerMessage.CanceledJudgementVote, (byte)(judge + 1));
                }
                else
                {
                    Verdicts[judge] = verdict;
                    ToAll(ServerMessage.ChangedJudgementVote, (byte)(judge + 1));
                }
            }
        }

        /// Each living client's judgement (abstained when none), then the count: lynched, or back to voting while trials and time remain.
        private void Verdict()
        {
            Judging = false;
            foreach (int p in LivingClients().Where(p => p != OnTrial))
            {
                ToAll(ServerMessage.TellJudgementVotes, (byte)(p + 1), (byte)((Verdicts.TryGetValue(p, out int v) ? v : 3) + 1));
            }
            int guilty = Verdicts.Values.Count(v => v == Guilty), innocent = Verdicts.Values.Count(v => v == Innocent);
            if (guilty > innocent)
            {
                ToAll(ServerMessage.TrialGuilty, (byte)(innocent + 1), (byte)(guilty + 1));
                Schedule(Seconds("last_words"), () =>
                {
                    ToAll(ServerMessage.LynchUser);
                    Schedule(Seconds("execute"), () => TellDeaths(new List<int> { OnTrial }, true, new byte[0], EndOfDay));
                });
                return;
            }
            ToAll(ServerMessage.TrialNotGuilty, (byte)(innocent + 1), (byte)(guilty + 1));
            Schedule(Seconds("innocent"), --trialsLeft_ > 0 && votingLeft_ > 0 ? StartVoting : EndOfDay);
        }

        private void EndOfDay()
        {
            Voting = Judging = false;
            if (Day > Days) EndGame();
            else NightTransition();
        }

        /// A day target (a Jailor's prisoner, a Pirate's duel, a Mayor revealing) or a night target; NoTarget takes it back.
        public void Target(Session session, int target, bool night)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position < 0) return;
                Dictionary<int, int> targets = night ? NightTargets : DayTargets;
                if (target == NoTarget) targets.Remove(position);
                else targets[position] = target;
                if (!night && target == position && Seats[position].RoleId == Mayor) ToAll(ServerMessage.MayorRevealed, (byte)(position + 1));
            }
        }

        /// A faction member's target, told to the clients of the same faction.
        public void FactionTarget(Session session, int target, int request)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position < 0) return;
                int faction = Rules.Faction(Seats[position].RoleId);
                foreach (Seat seat in Seats.Where(s => s.Session != null && Rules.Faction(s.RoleId) == faction))
                {
                    seat.Session.Deliver(ServerMessage.MafiaTargeting, (byte)(position + 1), (byte)(Seats[position].RoleId + 1), (byte)(target + 1), (byte)(request + 1));
                }
            }
        }

        /// A duel's attack or defense (the first when none was chosen).
        public void Duel(Session session, int choice)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position >= 0) DuelChoices[position] = choice;
            }
        }

        private int Choice(int position)
        {
            return DuelChoices.TryGetValue(position, out int choice) && choice > 0 ? choice : 1;
        }

        public void KeepWill(Session session, string will)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position >= 0) Wills[position] = will;
            }
        }

        public void KeepNote(Session session, string note)
        {
            lock (this)
            {
                int position = PositionOf(session);
                if (position >= 0) Notes[position] = note;
            }
        }

        /// A whisper: the sender and the recipient get its text, everyone else that it was sent.
        public void Whisper(Session session, int to, string text)
        {
            lock (this)
            {
                int from = PositionOf(session);
                if (!IsAlive(from) || !IsAlive(to) || from == to || text.Trim().Length == 0) return;
                session.Deliver(ServerMessage.PrivateMessage, With(new byte[] { 1, (byte)(to + 1), (byte)(to + 1) }, text));
                Seats[to].Session?.Deliver(ServerMessage.PrivateMessage, With(new byte[] { 2, (byte)(from + 1), (byte)(from + 1) }, text));
                foreach (Seat seat in Seats.Where(s => s.Session != null && s != Seats[from] && s != Seats[to]))
                {
                    seat.Session.Deliver(ServerMessage.NotifyPrivateMessage, (byte)(from + 1), (byte)(to + 1));
                }
            }
        }

        /// A taunt at a player: shown to everyone; one the taunter owns is used up.
        public void Taunt(Session session, int target, int subTarget, int tauntId)
        {
            lock (this)
            {
                if (PositionOf(session) >= 0 && target >= 0 && target < Seats.Count)
                {
                    ToAll(ServerMessage.TauntActivated, With(new[] { (byte)(target + 1), (byte)(subTarget + 1) }, tauntId.ToString()));
                    if (session.Data.Count(Account.Taunt, tauntId) == 0) return;
                    session.Data.Add(Account.Taunt, tauntId, -1);
                    session.Deliver(ServerMessage.TauntConsumed, With(new byte[0], tauntId.ToString()));
                }
            }
        }
    }
}
