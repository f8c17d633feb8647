// Stand-in for the game server's friends and parties, kept across connections: who is friends with
// whom, the friend requests not yet answered, and the parties.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public partial class Listener
    {
        /// Guards the friends, the requests and the parties.
        public readonly object FriendsLock = new object();
        private readonly Dictionary<string, HashSet<string>> friends_ = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, HashSet<string>> requests_ = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Party> parties_ = new List<Party>();
        private int lastPartyId_;

        /// The name as its account has it, or null for a name no account has.
        public string KnownName(string username)
        {
            lock (accountIds_)
            {
                foreach (string name in accountIds_.Keys)
                {
                    if (name.Equals(username, StringComparison.OrdinalIgnoreCase)) return name;
                }
                return null;
            }
        }

        public string NameOf(int accountId)
        {
            lock (accountIds_)
            {
                foreach (KeyValuePair<string, int> account in accountIds_)
                {
                    if (account.Value == accountId) return account.Key;
                }
                return null;
            }
        }

        /// The connected session of that user, or null.
        public Session Online(string username)
        {
            lock (sessions_)
            {
                return sessions_.Find(s => username != null && username.Equals(s.Username, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// The user's friends' names (under FriendsLock).
        public HashSet<string> FriendsOf(string username)
        {
            return Set(friends_, username);
        }

        /// The names that asked the user to be friends, not yet answered (under FriendsLock).
        public HashSet<string> RequestsTo(string username)
        {
            return Set(requests_, username);
        }

        /// The party the user is in, or null (under FriendsLock).
        public Party PartyOf(string username)
        {
            return parties_.Find(p => p.Has(username));
        }

        public Party FindParty(int id)
        {
            return parties_.Find(p => p.Id == id);
        }

        public Party NewParty(string host)
        {
            Party party = new Party { Id = ++lastPartyId_, Host = host };
            party.Members.Add(host);
            parties_.Add(party);
            return party;
        }

        public void EndParty(Party party)
        {
            parties_.Remove(party);
        }

        private static HashSet<string> Set(Dictionary<string, HashSet<string>> sets, string username)
        {
            HashSet<string> set;
            if (!sets.TryGetValue(username, out set))
            {
                set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                sets[username] = set;
            }
            return set;
        }
    }
}
