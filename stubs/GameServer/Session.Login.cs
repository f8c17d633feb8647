// Stand-in for the game server's login: any name with a non-empty password is accepted and gets a new
// account's data, then the home page; an empty password is refused.
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const int StartingTownPoints = 1000;
        private const int StartingMeritPoints = 500;
        private const byte No = 1, Yes = 2;
        private const byte InvalidUsernamePassword = 3; // LoginStatus

        public string Username;
        public int AccountId;

        /// [Login][loginType+1][platform+1] username 1E password 1E buildId 1E steamId
        private void Login(byte[] message)
        {
            string[] texts = Texts(message, 3);
            if (texts.Length < 2 || texts[1].Length == 0)
            {
                Send(ServerMessage.LoginResult, (byte)(InvalidUsernamePassword + 1));
                return;
            }
            Username = texts[0];
            AccountId = server_.AccountId(Username);

            Send(ServerMessage.UserInformation, string.Format("{0},{1},{2},{3}", AccountId, StartingTownPoints, StartingMeritPoints, Username));
            // chat filter, music muted, effects muted, customizations shown, classic skins, pets shown,
            // effects and music volume (%+1), queue and interface language (English = 1, +1), tutorial (+1)
            Send(ServerMessage.SettingsInformation, No, No, No, Yes, No, Yes, 101, 101, 2, 2, 1);
            // character, house, background, pet, lobby icon, death animation, three empty scroll slots, in-game name
            Send(ServerMessage.SelectionSettings, "0,0,0,0,0,0,-2,-2,-2,");
            Send(ServerMessage.UserStatistics, "0,0,0,0,0,0");
            // owns web premium, coven, steam, mobile premium; restricted; trial
            Send(ServerMessage.AccountFlags, No, No, No, No, No, No);
            Send(ServerMessage.ServerFlags, No, No);
            // Classic, Custom, Ranked, All Any (+1)
            Send(ServerMessage.ActiveGameModes, 2, 3, 4, 11);
            // mode, practice games, career W/L/D/leaves/high, season, offseason, placements, season W/L/D/leaves/high/rating
            Send(ServerMessage.RankedInfo, "3,0,0,0,0,0,0,1,0,10,0,0,0,0,0,0");
            Send(ServerMessage.LastBonusWinTime, "0");
            Send(ServerMessage.CurrencyMultiplier, "1,1");
            // A new account owns the default items (id 0); it owns no packs, scrolls, taunts or account items,
            // which those messages cannot say (their lists are never empty), so they are not sent.
            Send(ServerMessage.PurchasedCharacters, "0");
            Send(ServerMessage.PurchasedHouses, "0");
            Send(ServerMessage.PurchasedBackgrounds, "0");
            Send(ServerMessage.PurchasedPets, "0");
            Send(ServerMessage.PurchasedLobbyIcons, "0");
            Send(ServerMessage.PurchasedDeathAnimations, "0");
            Send(ServerMessage.TicketsOwned);
            Send(ServerMessage.EarnedAchievements);
            // cauldron type, progress, daily potions, completed, cooldown * no potions on sale
            Send(ServerMessage.CauldronStatus, "1,0,7,0,0*");
            Send(ServerMessage.ReferralCodes);
            Send(ServerMessage.ActiveSpecialEvents);
            Send(ServerMessage.FriendList);
            Send(ServerMessage.LoadHomePage);
        }
    }
}
