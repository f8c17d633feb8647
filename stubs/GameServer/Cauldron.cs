// Stand-in for an account's cauldron on the game server: a brew of Target daily potions. When its
// cooldown is over the daily free potion may be claimed (one more day, an MP award); a potion bought
// with Town Points specializes the brew. A full brew is collected for its prize, then a new brew starts.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Cauldron
    {
        public const int Target = 7, CooldownSeconds = 60, DailyMeritPoints = 10;
        /// The prize of a full brew: a lobby icon and Town Points (item type, id, quantity).
        public static readonly int[][] Prize = { new[] { Account.LobbyIcon, 2, 1 }, new[] { Account.Currency, 0, 100 } };

        public int Type = 1;
        public int Progress;
        public bool Completed;
        public DateTime CooldownEnd = DateTime.MinValue;
        public readonly List<int> PotionsOnSale = new List<int> { 1 };

        public int CooldownLeft
        {
            get { return Math.Max(0, (int)Math.Ceiling((CooldownEnd - DateTime.UtcNow).TotalSeconds)); }
        }

        /// The CauldronStatus text, with the awards just given ("type,id,quantity" each).
        public string Status(IEnumerable<string> awards)
        {
            string text = string.Format("{0},{1},{2},{3},{4}*{5}", Type, Progress, Target, Completed ? 1 : 0, CooldownLeft, string.Join(",", PotionsOnSale));
            foreach (string award in awards)
            {
                text += "*" + award;
            }
            return text;
        }
    }
}
