// Stand-in for the game server's friends: a request goes to a user it knows (an unknown name, oneself or
// a friend already is refused) and waits for that user's answer; accepting makes both friends, declining
// drops the request; removing ends the friendship for both; a friend's message goes to the friend when
// connected and back to the sender. A user who disconnects leaves its party and its friends hear it is
// offline. Each user is handed five referral codes (Listener.Referrals.cs); a code entered is redeemed for
// its owner once, unless it is unknown or the user's own (invalid), already redeemed (used), or from another
// owner than the one the user already came in with (a mismatch, unless the user asks to switch).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const int Offline = 0, Online = 1; // ActivityStatus
        private const char CodeAvailable = (char)1, CodeRedeemed = (char)2; // FriendReferralStatus
        // FriendReferralFeedbackStatus
        private const byte InvalidCode = 1, CodeUsed = 2, ReferralMismatch = 3, ReferralSuccess = 4;

        /// At login: the friend list and the requests waiting; connected friends hear the user is online.
        private void SendFriends()
        {
            List<string> friends, requests;
            lock (server_.FriendsLock)
            {
                friends = new List<string>(server_.FriendsOf(Username));
                requests = new List<string>(server_.RequestsTo(Username));
            }
            Send(ServerMessage.FriendList, string.Join("*", friends.ConvertAll(FriendRecord)));
            if (requests.Count > 0)
            {
                Send(ServerMessage.FriendRequestNotification, string.Join("*", requests.ConvertAll(r => r + "," + server_.AccountId(r))));
            }
            TellFriends(friends, Online);
        }

        /// At disconnect (unless connected again): the user leaves its party, and connected friends hear it is offline.
        public void GoOffline()
        {
            if (Username == null || server_.Online(Username) != null) return;
            LeaveParty(false);
            List<string> friends;
            lock (server_.FriendsLock) friends = new List<string>(server_.FriendsOf(Username));
            TellFriends(friends, Offline);
        }

        private void TellFriends(List<string> friends, int status)
        {
            foreach (string friend in friends)
            {
                Tell(friend, ServerMessage.FriendUpdate, AccountId + "," + status);
            }
        }

        /// The user, when connected, gets the message; a connection closing meanwhile is let be.
        private void Tell(string username, ServerMessage type, params byte[] payload)
        {
            try
            {
                server_.Online(username)?.Send(type, payload);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Tell(string username, ServerMessage type, string text)
        {
            Tell(username, type, Encoding.UTF8.GetBytes(text));
        }

        /// A friend as FriendList and AddFriend carry one: username,accountId,status,ownsCoven.
        private string FriendRecord(string username)
        {
            return string.Format("{0},{1},{2},0", username, server_.AccountId(username), server_.Online(username) == null ? Offline : Online);
        }

        /// [FriendAdd] username
        private void AddFriend(byte[] message)
        {
            string name = server_.KnownName(Texts(message, 1)[0]);
            bool ok;
            lock (server_.FriendsLock)
            {
                ok = name != null && !name.Equals(Username, StringComparison.OrdinalIgnoreCase) && !server_.FriendsOf(Username).Contains(name);
                if (ok) server_.RequestsTo(name).Add(Username);
            }
            Send(ServerMessage.AddFriendRequest, ok ? Yes : No);
            if (ok) Tell(name, ServerMessage.FriendRequestNotification, Username + "," + AccountId);
        }

        /// [FriendConfirm] accountId 1E username
        private void ConfirmFriend(byte[] message)
        {
            string name = server_.KnownName(Texts(message, 1)[1]);
            bool ok;
            lock (server_.FriendsLock)
            {
                ok = name != null && server_.RequestsTo(Username).Remove(name);
                if (ok)
                {
                    server_.FriendsOf(Username).Add(name);
                    server_.FriendsOf(name).Add(Username);
                }
            }
            if (!ok)
            {
                Send(ServerMessage.ConfirmFriendRequest, No);
                return;
            }
            Session friend = server_.Online(name);
            Send(ServerMessage.ConfirmFriendRequest, (char)Yes + string.Format("{0},{1},0", server_.AccountId(name), friend == null ? Offline : Online));
            Tell(name, ServerMessage.AddFriend, FriendRecord(Username));
        }

        /// [FriendDecline] accountId
        private void DeclineFriend(byte[] message)
        {
            string name = server_.NameOf(int.Parse(Texts(message, 1)[0]));
            lock (server_.FriendsLock)
            {
                if (name != null) server_.RequestsTo(Username).Remove(name);
            }
        }

        /// [FriendRemove] accountId 1E username
        private void RemoveFriend(byte[] message)
        {
            string name = server_.KnownName(Texts(message, 1)[1]);
            bool removed;
            lock (server_.FriendsLock)
            {
                removed = name != null && server_.FriendsOf(Username).Remove(name);
                if (removed) server_.FriendsOf(name).Remove(Username);
            }
            if (!removed) return;
            Send(ServerMessage.RemoveFriend, server_.AccountId(name).ToString());
            Tell(name, ServerMessage.RemoveFriend, AccountId.ToString());
        }

        /// [FriendMessage] username 1E message
        private void FriendChat(byte[] message)
        {
            string[] texts = Texts(message, 1);
            string name = server_.KnownName(texts[0]);
            lock (server_.FriendsLock)
            {
                if (name == null || !server_.FriendsOf(Username).Contains(name)) return;
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Tell(name, ServerMessage.FriendMessage, (char)No + string.Format("{0},{1},{2}", AccountId, now, texts[1]));
            Send(ServerMessage.FriendMessage, (char)Yes + string.Format("{0},{1},{2}", server_.AccountId(name), now, texts[1]));
        }

        /// [RequestCodes]: the user's codes, each with its status and who redeemed it.
        private void RequestCodes()
        {
            List<string> codes;
            lock (server_.FriendsLock)
            {
                codes = server_.ReferralCodesOf(Username).ConvertAll(c => c.RedeemedBy == null
                    ? c.Code + "," + CodeAvailable : c.Code + "," + CodeRedeemed + "," + c.RedeemedBy);
            }
            Send(ServerMessage.ReferralCodes, string.Join("*", codes));
        }

        /// [SendReferralCode] code,switch (1 to take this owner instead of the one the user came in with)
        private void SendReferralCode(byte[] message)
        {
            string[] parts = Texts(message, 1)[0].Split(',');
            byte status;
            string names = "";
            lock (server_.FriendsLock)
            {
                ReferralCode code = server_.FindReferralCode(parts[0]);
                string referrer = server_.ReferrerOf(Username);
                if (code == null || code.Owner.Equals(Username, StringComparison.OrdinalIgnoreCase))
                {
                    status = InvalidCode;
                }
                else if (code.RedeemedBy != null)
                {
                    status = CodeUsed;
                }
                else if (referrer != null && !referrer.Equals(code.Owner, StringComparison.OrdinalIgnoreCase)
                    && (parts.Length < 2 || parts[1] != "1"))
                {
                    status = ReferralMismatch;
                    names = referrer + "," + code.Owner;
                }
                else
                {
                    server_.Redeem(code, Username);
                    status = ReferralSuccess;
                    names = code.Owner;
                }
            }
            Send(ServerMessage.ReferralFeedback, (char)status + names);
        }
    }
}
