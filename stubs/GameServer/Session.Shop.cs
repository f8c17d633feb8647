// Stand-in for the game server's shop, customization and cauldron flows, on the account's kept data.
// A purchase with in-game currency is granted when the account's balance covers the price (the result
// with the items, the new balance, the type's Purchased* list) and refused when not (InsufficientFunds),
// as it is for a single item already owned (AlreadyOwned) or a product not sold for in-game currency
// (UnknownProduct). A potion bought for Town Points specializes the cauldron's brew; the daily free potion
// (FreePotionProduct) fills one more day of it when its cooldown is over; a full brew is collected for
// its prize (Cauldron.cs). A code in RedeemCodes gives its item once per account. Picks are kept.
using System;
using System.Collections.Generic;
using System.Text;
using ServerMessage = Server.MessageType;

namespace GameServer
{
    public partial class Session
    {
        public const string FreePotionProduct = "12600200";
        private const int Eligible = 0, UnknownProduct = 1, NotAvailable = 2, AlreadyOwned = 4, InsufficientFunds = 6;
        private const int PackCategory = 1;
        private const byte RedeemSuccess = 1, RedeemFailed = 2, RedeemAlreadyUsed = 3;

        /// Codes that give an item: code -> item type, id.
        public static readonly Dictionary<string, int[]> RedeemCodes = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "FREEICON", new[] { Account.LobbyIcon, 1 } }
        };

        private static readonly Dictionary<int, ServerMessage> PurchasedLists = new Dictionary<int, ServerMessage>
        {
            { Account.Character, ServerMessage.PurchasedCharacters }, { Account.House, ServerMessage.PurchasedHouses },
            { Account.Background, ServerMessage.PurchasedBackgrounds }, { Account.Pet, ServerMessage.PurchasedPets },
            { Account.LobbyIcon, ServerMessage.PurchasedLobbyIcons }, { Account.DeathAnimation, ServerMessage.PurchasedDeathAnimations },
            { Account.Scroll, ServerMessage.PurchasedScrolls }, { Account.Taunt, ServerMessage.PurchasedTaunts },
            { Account.Pack, ServerMessage.PurchasedPacks }, { Account.AccountItem, ServerMessage.PurchasedAccountItems }
        };

        public Account Data
        {
            get { return server_.AccountData(AccountId); }
        }

        /// The account's owned items, one Purchased* list per type it owns any of (the lists are never empty).
        private void SendInventory(Account account)
        {
            foreach (KeyValuePair<int, ServerMessage> list in PurchasedLists)
            {
                string items = account.List(list.Key, list.Key == Account.Scroll || list.Key == Account.Taunt);
                if (items.Length > 0)
                {
                    Send(list.Value, items);
                }
            }
        }

        /// [PurchaseProduct] productId 1E quantity
        private void PurchaseProduct(byte[] message)
        {
            string[] texts = Texts(message, 1);
            int quantity;
            if (texts.Length < 2 || !int.TryParse(texts[1], out quantity) || quantity < 1) quantity = 1;
            Account account = Data;
            lock (account)
            {
                if (texts[0] == FreePotionProduct)
                {
                    ClaimDailyPotion(account);
                    return;
                }
                ShopCatalog.Product product = ShopCatalog.Instance.Find(texts[0]);
                int price = product == null ? 0 : product.Price * quantity;
                int code = product == null ? UnknownProduct
                    : product.Type == Account.Potion && !account.Cauldron.PotionsOnSale.Contains(product.Id) ? NotAvailable
                    : !product.Consumable && account.Count(product.Type, product.Id) > 0 ? AlreadyOwned
                    : (product.TownPoints ? account.TownPoints : account.MeritPoints) < price ? InsufficientFunds
                    : Eligible;
                if (code != Eligible)
                {
                    Send(ServerMessage.ProductPurchaseResult, string.Format("0,{0},0,0,{1},0", quantity, code));
                    return;
                }
                if (product.TownPoints) account.TownPoints -= price;
                else account.MeritPoints -= price;
                if (product.Type == Account.Potion)
                {
                    account.Cauldron.PotionsOnSale.Remove(product.Id);
                    account.Cauldron.Type = 1 + product.Id;
                    Send(ServerMessage.UpdateTownPoints, account.TownPoints.ToString());
                    Send(ServerMessage.CauldronStatus, account.Cauldron.Status(new string[0]));
                    return;
                }
                account.Add(product.Type, product.Id, product.Consumable ? quantity : 1);
                Send(ServerMessage.ProductPurchaseResult, string.Format("0,{0},0,0,{1},{2},{3},{4},1",
                    quantity, Eligible, product.Type == Account.Pack ? PackCategory : 0, product.Type, product.Id));
                if (product.TownPoints) Send(ServerMessage.UpdateTownPoints, account.TownPoints.ToString());
                else Send(ServerMessage.UpdateMeritPoints, account.MeritPoints.ToString());
                Send(PurchasedLists[product.Type], account.List(product.Type, product.Consumable));
            }
        }

        /// [RedeemCode] code
        private void RedeemCode(byte[] message)
        {
            string code = Texts(message, 1)[0].Trim();
            Account account = Data;
            lock (account)
            {
                int[] item;
                if (!RedeemCodes.TryGetValue(code, out item))
                {
                    Send(ServerMessage.RedeemMessage, RedeemFailed);
                }
                else if (!account.RedeemedCodes.Add(code))
                {
                    Send(ServerMessage.RedeemMessage, RedeemAlreadyUsed);
                }
                else
                {
                    account.Add(item[0], item[1], 1);
                    byte[] id = Encoding.UTF8.GetBytes(item[1].ToString());
                    byte[] payload = new byte[id.Length + 2];
                    payload[0] = RedeemSuccess;
                    payload[1] = (byte)item[0];
                    id.CopyTo(payload, 2);
                    Send(ServerMessage.RedeemMessage, payload);
                }
            }
        }

        /// [SendCustomizationSettings] character 1E house ... 1E inGameName: kept for the next login.
        private void SaveCustomization(byte[] message)
        {
            Account account = Data;
            lock (account)
            {
                account.Selections = string.Join(",", Texts(message, 1));
            }
        }

        /// [RequestCauldronStatus]: a completed brew whose cooldown is over makes way for a new one.
        private void RequestCauldronStatus()
        {
            Account account = Data;
            lock (account)
            {
                Cauldron cauldron = account.Cauldron;
                if (cauldron.Completed && cauldron.CooldownLeft == 0)
                {
                    account.Cauldron.Type = 1;
                    cauldron.Progress = 0;
                    cauldron.Completed = false;
                    cauldron.PotionsOnSale.Clear();
                    cauldron.PotionsOnSale.Add(1);
                }
                Send(ServerMessage.CauldronStatus, cauldron.Status(new string[0]));
            }
        }

        /// The daily free potion: one more day of the brew and its Merit Points, when the cooldown is over.
        private void ClaimDailyPotion(Account account)
        {
            Cauldron cauldron = account.Cauldron;
            List<string> awards = new List<string>();
            if (cauldron.CooldownLeft == 0 && !cauldron.Completed && cauldron.Progress < Cauldron.Target)
            {
                cauldron.Progress++;
                if (cauldron.Progress < Cauldron.Target) cauldron.CooldownEnd = DateTime.UtcNow.AddSeconds(Cauldron.CooldownSeconds);
                account.MeritPoints += Cauldron.DailyMeritPoints;
                awards.Add(string.Format("{0},1,{1}", Account.Currency, Cauldron.DailyMeritPoints));
                Send(ServerMessage.UpdateMeritPoints, account.MeritPoints.ToString());
            }
            Send(ServerMessage.CauldronStatus, cauldron.Status(awards));
        }

        /// [CauldronComplete]: a full brew is collected, its prize given.
        private void CompleteCauldron()
        {
            Account account = Data;
            lock (account)
            {
                Cauldron cauldron = account.Cauldron;
                List<string> awards = new List<string>();
                if (cauldron.Progress == Cauldron.Target && !cauldron.Completed)
                {
                    cauldron.Completed = true;
                    cauldron.CooldownEnd = DateTime.UtcNow.AddSeconds(Cauldron.CooldownSeconds);
                    foreach (int[] prize in Cauldron.Prize)
                    {
                        if (prize[0] == Account.Currency) account.TownPoints += prize[2];
                        else account.Add(prize[0], prize[1], prize[2]);
                        awards.Add(string.Join(",", prize));
                    }
                    Send(ServerMessage.UpdateTownPoints, account.TownPoints.ToString());
                }
                Send(ServerMessage.CauldronStatus, cauldron.Status(awards));
            }
        }

        /// Ends the cauldron's cooldown (the debug panel's command) and sends its status.
        private void ResetCauldronCooldown()
        {
            Account account = Data;
            lock (account)
            {
                account.Cauldron.CooldownEnd = DateTime.MinValue;
            }
            RequestCauldronStatus();
        }
    }
}
