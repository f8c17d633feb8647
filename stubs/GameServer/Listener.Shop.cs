// Stand-in for the game server's accounts' data, kept across connections (Account, by account id).
using System.Collections.Generic;

namespace GameServer
{
    public partial class Listener
    {
        private readonly Dictionary<int, Account> accounts_ = new Dictionary<int, Account>();

        /// The account's data (a new account's on first use); lock it while using it.
        public Account AccountData(int accountId)
        {
            lock (accounts_)
            {
                Account account;
                if (!accounts_.TryGetValue(accountId, out account))
                {
                    account = new Account();
                    accounts_[accountId] = account;
                }
                return account;
            }
        }
    }
}
