// Stand-in for the game server's keeping of the account settings it keeps, between connections, as the
// SettingsInformation message carries them (a setting type's number is its place in the message).
using System.Collections.Generic;

namespace GameServer
{
    public partial class Listener
    {
        private readonly Dictionary<int, byte[]> settings_ = new Dictionary<int, byte[]>();

        /// Chat filter, music muted, effects muted, customizations shown, classic skins, pets shown (1 no,
        /// 2 yes), effects and music volume (%+1), queue and interface language (English = 1, +1), tutorial (+1).
        public byte[] SettingsOf(int accountId)
        {
            lock (settings_)
            {
                byte[] settings;
                if (!settings_.TryGetValue(accountId, out settings))
                {
                    settings_[accountId] = settings = new byte[] { 1, 1, 1, 2, 1, 2, 101, 101, 2, 2, 1 };
                }
                return settings;
            }
        }
    }
}
