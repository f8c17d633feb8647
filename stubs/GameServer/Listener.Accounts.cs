// Stand-in for the game server's passwords, kept across connections: an account's password is the one
// it was registered with, or else the one of its first login.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Listener
    {
        private readonly Dictionary<int, string> passwords_ = new Dictionary<int, string>();

        /// A new account with that name and password; false when an account has the name.
        public bool Register(string username, string password)
        {
            lock (accountIds_)
            {
                if (accountIds_.ContainsKey(username)) return false;
            }
            lock (passwords_)
            {
                passwords_[AccountId(username)] = password;
            }
            return true;
        }

        /// Whether the password is the account's. With `claim`, a name no account has gets a new account,
        /// and an account with no password yet takes this one.
        public bool CheckPassword(string username, string password, bool claim)
        {
            lock (accountIds_)
            {
                if (!claim && !accountIds_.ContainsKey(username)) return false;
            }
            int accountId = AccountId(username);
            lock (passwords_)
            {
                string known;
                if (passwords_.TryGetValue(accountId, out known)) return known == password;
                if (claim) passwords_[accountId] = password;
                return claim;
            }
        }
    }
}
