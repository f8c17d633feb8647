// Stand-in for the game server's home flows. Joining a game mode makes a lobby with the user as host.
// The ranked queue finds a match QueueSeconds after it starts; declining it (or leaving after the match
// is found) bars the user from the queue for TimeoutSeconds. A name is taken when an account has it;
// a name changes when it must (a numbered smurf name, "Smurf" + digits, must change before it joins a
// game) or with a name change the account owns, which it uses up. A name starting "Bot" answers a
// captcha before its first game. Settings are kept (Listener.Home.cs), with no reply.
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        public static int QueueSeconds = 3, TimeoutSeconds = 60;
        private const string CaptchaQuestion = "What is 3 + 4?", CaptchaAnswer = "7";
        private const int NameChangeItem = 0; // UserAccountItemType.NAMECHANGE

        private int rankedMode_ = -1;
        private bool matched_;
        private Timer matchTimer_;
        private DateTime barredUntil_;
        private bool nameChangeRequired_;
        private bool captchaPassed_;
        private byte[] pendingJoin_;
        private bool pendingRanked_;

        /// Lets the lobby flow fill the lobby it opens.
        partial void LobbyCreated(int gameModeId, bool isHost);

        /// [JoinGame][gameModeId+1] or [RequestRankedGame][gameModeId+1]
        private void JoinGame(byte[] message, bool ranked)
        {
            int mode = message[1] - 1;
            if (Regex.IsMatch(Username ?? "", @"^Smurf\d+$"))
            {
                nameChangeRequired_ = true;
                Send(ServerMessage.NameChangeRequired, Yes);
                return;
            }
            if (!captchaPassed_ && (Username ?? "").StartsWith("Bot", StringComparison.Ordinal))
            {
                pendingJoin_ = message;
                pendingRanked_ = ranked;
                Send(ServerMessage.CaptchaQuestion, CaptchaQuestion);
                return;
            }
            if (ranked)
            {
                StartRankedQueue(mode);
                return;
            }
            Send(ServerMessage.CreateLobby, Yes, (byte)(mode + 1));
            LobbyCreated(mode, true);
        }

        private void StartRankedQueue(int mode)
        {
            int barred = (int)Math.Ceiling((barredUntil_ - DateTime.UtcNow).TotalSeconds);
            if (barred > 0)
            {
                Send(ServerMessage.RankedTimeoutDuration, barred.ToString());
                return;
            }
            rankedMode_ = mode;
            matched_ = false;
            Send(ServerMessage.StartRankedQueue, Encoding.UTF8.GetBytes((char)No + QueueSeconds.ToString()));
            matchTimer_?.Dispose();
            matchTimer_ = new Timer(_ =>
            {
                if (rankedMode_ == mode && !matched_)
                {
                    matched_ = true;
                    Send(ServerMessage.AcceptRankedPopup);
                }
            }, null, QueueSeconds * 1000, Timeout.Infinite);
        }

        /// [RankedQueueAccept]: the match starts in a lobby of the ranked mode.
        private void AcceptRankedMatch()
        {
            if (!matched_)
            {
                return;
            }
            int mode = rankedMode_;
            rankedMode_ = -1;
            matched_ = false;
            Send(ServerMessage.CreateLobby, No, (byte)(mode + 1));
            LobbyCreated(mode, false);
        }

        /// [RankedQueueLeave]: out of the queue; turning down a match found bars the queue for a while.
        private void LeaveRankedQueue()
        {
            bool declined = matched_;
            rankedMode_ = -1;
            matched_ = false;
            Send(ServerMessage.LeaveRankedQueue);
            if (declined)
            {
                barredUntil_ = DateTime.UtcNow.AddSeconds(TimeoutSeconds);
                Send(ServerMessage.RankedTimeoutDuration, TimeoutSeconds.ToString());
            }
        }

        /// [CheckUsername] name
        private void CheckUsername(byte[] message)
        {
            Send(ServerMessage.CheckUsernameResult, server_.IsNameFree(Texts(message, 1)[0], AccountId) ? Yes : No);
        }

        /// [NameChange] name
        private void ChangeName(byte[] message)
        {
            string name = Texts(message, 1)[0];
            int owned = Data.Count(Account.AccountItem, NameChangeItem);
            NameChangeResultCode result = !nameChangeRequired_ && owned == 0 ? NameChangeResultCode.DoesNotOwnNameChange
                : !server_.IsNameFree(name, AccountId) ? NameChangeResultCode.NameUnavailable
                : NameChangeResultCode.Success;
            if (result == NameChangeResultCode.Success)
            {
                server_.Rename(Username, name);
                Username = name;
                if (nameChangeRequired_)
                {
                    nameChangeRequired_ = false;
                }
                else
                {
                    Data.Add(Account.AccountItem, NameChangeItem, -1);
                    Send(ServerMessage.AccountItemConsumed, string.Format("{0},1,{1}", NameChangeItem, owned - 1));
                }
            }
            Send(ServerMessage.NameChangeResult, (byte)(result + 1));
        }

        /// [CaptchaAnswer] answer: a right answer lets the join that asked for it go on.
        private void AnswerCaptcha(byte[] message)
        {
            captchaPassed_ = Texts(message, 1)[0].Trim() == CaptchaAnswer;
            Send(ServerMessage.CaptchaResult, captchaPassed_ ? Yes : No);
            if (captchaPassed_ && pendingJoin_ != null)
            {
                byte[] join = pendingJoin_;
                pendingJoin_ = null;
                JoinGame(join, pendingRanked_);
            }
        }

        /// [AccountSetting][type+1][value]: the settings the server keeps are sent at the next login.
        private void AccountSetting(byte[] message)
        {
            byte[] settings = server_.SettingsOf(AccountId);
            int type = message[1] - 1;
            if (type >= 1 && type <= settings.Length)
            {
                settings[type - 1] = message[2];
            }
        }

        private enum NameChangeResultCode
        {
            Success,
            NameUnavailable,
            DoesNotOwnNameChange
        }
    }
}
