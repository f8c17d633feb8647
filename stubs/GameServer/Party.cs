// Stand-in for a party on the game server: its host, members, who else may invite, who is invited,
// and the brand and game mode its host set.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Party
    {
        public int Id;
        public string Host;
        public readonly List<string> Members = new List<string>();
        public readonly HashSet<string> InvitePower = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Invited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public int Brand;
        public int GameMode;

        public bool Has(string username)
        {
            return Members.Exists(m => m.Equals(username, StringComparison.OrdinalIgnoreCase));
        }
    }
}
