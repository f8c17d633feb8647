// Stand-in for the game server's system commands, which the debug panel and `/system` send: setting the user's role
// for the next game (kept on the session), and ending the cauldron's cooldown (Session.Shop.cs sends its status), each
// answered with a system message saying what was done; asking for a promotion, answered with the first of Shop.xml's
// promotions at half price for ten minutes; granting an achievement, which the account earns (EarnedAchievement); and
// toggling the account's restriction (AccountFlags). Other commands are answered as unknown.
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        private const int GrantAchievementCommand = 13, RequestPromotionCommand = 15, SetRoleCommand = 28,
            ResetCauldronCooldownCommand = 35, ToggleAccountFeatureCommand = 38;
        private const string RestrictedFeature = "16"; // the account feature `toggleuserrestricted` toggles

        /// The role id the user asked for with the set-role command, for the next game.
        public int? ChosenRoleId;

        /// [SystemCommand][command+1] args (text, or a code byte)
        private void SystemCommand(byte[] message)
        {
            string args = Encoding.UTF8.GetString(message, 2, message.Length - 2);
            int roleId, achievementId;
            Account account = Data;
            switch (message[1] - 1)
            {
                case SetRoleCommand when int.TryParse(args, out roleId):
                    ChosenRoleId = roleId;
                    Send(ServerMessage.SystemMessage, "Your role in the next game: " + roleId);
                    break;
                case ResetCauldronCooldownCommand:
                    ResetCauldronCooldown();
                    Send(ServerMessage.SystemMessage, "The cauldron's cooldown is reset.");
                    break;
                case RequestPromotionCommand:
                    Send(ServerMessage.PresentPromotion, "1,1,0.5,600," + ShopCatalog.Instance.Promotions[0]);
                    break;
                case GrantAchievementCommand when int.TryParse(args, out achievementId):
                    lock (account)
                    {
                        if (!account.Achievements.Contains(achievementId)) account.Achievements.Add(achievementId);
                    }
                    Send(ServerMessage.EarnedAchievement, achievementId.ToString());
                    break;
                case ToggleAccountFeatureCommand when args == RestrictedFeature:
                    lock (account) account.Restricted = !account.Restricted;
                    SendAccountFlags(account);
                    break;
                default:
                    Send(ServerMessage.SystemMessage, "Unknown system command " + (message[1] - 1) + " " + args);
                    break;
            }
        }
    }
}
