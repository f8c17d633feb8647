// Stand-in for what the game server keeps of an account between connections: its currency, the items it
// owns (item type -> id -> count, types numbered as the client's UserItemType), its customization picks
// (as the SelectionSettings message carries them), its earned achievements, whether it is restricted, and its
// cauldron. A new account owns two items of each kind to pick from, and a scroll.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Account
    {
        public const int Character = 1, House = 2, Background = 3, Pet = 4, LobbyIcon = 5, DeathAnimation = 6,
            Scroll = 7, Taunt = 8, Pack = 9, AccountItem = 10, Currency = 12, Potion = 13;

        public int TownPoints = 1000;
        public int MeritPoints = 500;
        public string Selections = "0,0,0,0,0,0,-2,-2,-2,";
        public bool Restricted;
        /// The stand-in starts each account with the first achievement earned, so that one shows as earned.
        public readonly List<int> Achievements = new List<int> { 1 };
        public readonly Dictionary<int, Dictionary<int, int>> Items = new Dictionary<int, Dictionary<int, int>>();
        public readonly HashSet<string> RedeemedCodes = new HashSet<string>();
        public readonly Cauldron Cauldron = new Cauldron();

        public Account()
        {
            foreach (int type in new[] { Character, House, Background, Pet, LobbyIcon, DeathAnimation })
            {
                Add(type, 0, 1);
                Add(type, type == DeathAnimation ? 3 : type == LobbyIcon ? 1 : 2, 1);
            }
            Add(Scroll, 0, 1);
        }

        public int Count(int type, int id)
        {
            Dictionary<int, int> items;
            int count;
            return Items.TryGetValue(type, out items) && items.TryGetValue(id, out count) ? count : 0;
        }

        public void Add(int type, int id, int count)
        {
            if (!Items.ContainsKey(type))
            {
                Items[type] = new Dictionary<int, int>();
            }
            Items[type][id] = Count(type, id) + count;
        }

        /// The owned ids of a type ("0,3"), or with their counts ("0*2,3*1"); empty when none.
        public string List(int type, bool withCounts)
        {
            Dictionary<int, int> items;
            if (!Items.TryGetValue(type, out items))
            {
                return "";
            }
            return string.Join(",", items.Where(i => i.Value > 0).Select(i => withCounts ? i.Key + "*" + i.Value : i.Key.ToString()));
        }
    }
}
