// Stand-in for Facepunch.Steamworks (the Steam host program and sign-in): Steam is not
// running. A Client can be made, but it never connects: IsValid is false, Client.Instance
// stays null, it has no user (SteamId 0) and lists no achievements.
using System;

namespace Facepunch.Steamworks
{
    public class Client : IDisposable
    {
        /// The running client; always null, since Steam is not running.
        public static Client Instance { get { return null; } }

        public Client(uint appId)
        {
            AppId = appId;
            Achievements = new Achievements();
        }

        public uint AppId { get; private set; }

        /// False: Steam is not running, so the client never connects.
        public bool IsValid { get { return false; } }

        /// 0: no Steam user.
        public ulong SteamId { get { return 0; } }

        public Achievements Achievements { get; private set; }

        /// Runs Steam's callbacks; there are none.
        public void Update() { }

        public void Dispose() { }
    }

    public class Achievements
    {
        /// Empty: there is no Steam to list them.
        public Achievement[] All { get { return new Achievement[0]; } }
    }

    public class Achievement
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool State { get; set; }
    }
}
