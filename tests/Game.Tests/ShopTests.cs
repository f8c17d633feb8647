extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Listener = GameServer::GameServer.Listener;
using ServerAccount = GameServer::GameServer.Account;

namespace Game.Tests
{
    /// Customization, the shop and its stores, the cauldron, achievements and the profiles: the program
    /// (as the player starts it, logged in) against the game server's stand-in in-process.
    [Collection("Engine")]
    public class ShopTests : IDisposable
    {
        readonly Listener server_ = new Listener(0);
        readonly List<ProductPurchaseResult> results_ = new List<ProductPurchaseResult>();

        public ShopTests()
        {
            server_.Start();
        }

        public void Dispose()
        {
            if (GlobalServiceLocator.IsReady) GlobalServiceLocator.NetworkService.Disconnect();
            server_.Stop();
        }

        static void Run(Func<bool> until)
        {
            Assert.True(Game.Tests.Frames.Run(until, 20), "timed out");
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Tick(1f / 30f);
        }

        IUserService User { get { return GlobalServiceLocator.UserService; } }

        ServerAccount Account(string name) { return server_.AccountData(server_.AccountId(name)); }

        /// The program started and logged in as `name`, at home.
        void LogIn(string name)
        {
            Game.Tests.Frames.Boot(server_.Port.ToString());
            Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete && SceneManager.GetActiveScene().name == "BigLogin");
            User.Login(name, "pw", Client.LoginType.Mobile, 1);
            Run(() => User.IsLoggedIn && SceneManager.GetActiveScene().name == "BigHome");
            GlobalServiceLocator.ShopService.OnProductPurchaseResult += results_.Add;
        }

        int TownPoints { get { return User.UserInfo.CurrencyTotal[CurrencyType.TownPoints]; } }

        static BaseHomeSceneController Home { get { return UnityEngine.Object.FindObjectOfType<BaseHomeSceneController>(); } }

        /// The home scene's view shown, with its controller.
        static T ShowView<T>(BaseHomeSceneController.View view) where T : Component
        {
            Home.ShowView(view);
            Frames(5);
            return Home.GetComponentInChildren<T>();
        }

        /// The shop's popup for an item of a category, opened by clicking the item.
        static PurchaseProductController OpenItem(Shop.CategoryType category, string name)
        {
            var shop = ShowView<ShopController>(BaseHomeSceneController.View.Shop);
            shop.ShowCategory(category);
            Run(() => shop.GetComponentsInChildren<ShopItemController>().Any(i => i.NameLabel.text == name));
            shop.GetComponentsInChildren<ShopItemController>().First(i => i.NameLabel.text == name).GetComponent<Button>().onClick.Invoke();
            return shop.GetComponentInChildren<PurchaseProductController>();
        }

        [Fact]
        public void BuyingWithTownPointsGrantsTheItemAndTakesThePrice()
        {
            LogIn("Buyer");
            PurchaseProductController popup = OpenItem(Shop.CategoryType.Character, "Mary Warren");
            Assert.Equal("300", popup.PurchaseButtons[CurrencyType.TownPoints].PriceLabel.text);
            popup.HandleClickPurchaseButton((int)CurrencyType.TownPoints);
            Run(() => TownPoints == 700 && User.Inventory.OwnsItem(UserItemType.Character, 1));
            Assert.Equal(ProductPurchaseResult.ResultCode.Eligible, results_.Single().Code);
            Assert.Equal(1, Account("Buyer").Count(ServerAccount.Character, 1));
        }

        [Fact]
        public void APurchaseTheBalanceCannotCoverIsRefusedAndOffersTownPoints()
        {
            LogIn("Poor");
            OpenItem(Shop.CategoryType.Pack, "Starter Pack").HandleClickPurchaseButton((int)CurrencyType.TownPoints);
            Run(() => TownPoints == 100);
            OpenItem(Shop.CategoryType.Character, "Mary Warren").HandleClickPurchaseButton((int)CurrencyType.TownPoints);
            Run(() => Home.GetComponentInChildren<PurchasePaidCurrencyPopupController>() != null);
            Frames(5);
            Assert.Equal(new[] { ProductPurchaseResult.ResultCode.Eligible, ProductPurchaseResult.ResultCode.InsufficientFunds }, results_.Select(r => r.Code));
            Assert.Equal(100, TownPoints);
            Assert.False(User.Inventory.OwnsItem(UserItemType.Character, 1));
            Assert.Equal(100, Account("Poor").TownPoints);
        }

        [Fact]
        public void ARealMoneyItemGoesToTheStoreAndIsAnsweredUnpaid()
        {
            LogIn("Payer");
            var internalFailures = new List<ProductPurchaseInternalFailureReason>();
            var storeFailures = new List<PurchaseFailureReason>();
            GlobalServiceLocator.ShopService.OnProductPurchaseFailedInternal += internalFailures.Add;
            GlobalServiceLocator.ShopService.OnProductPurchaseFailedAtStore += (product, reason) => storeFailures.Add(reason);

            // The desktop's store is Steam's, and Steam is not running.
            GlobalServiceLocator.ShopService.PurchaseStoreProduct("account.namechange", 1);
            Assert.Equal(ProductPurchaseInternalFailureReason.StoreNotInitialized, internalFailures.Single());

            // The mobile store, over the billing stand-in, is answered unpaid.
            var store = new GooglePlayStore(Home, "http://127.0.0.1:1/redeem", "test");
            store.AddProduct("account.namechange", true);
            store.Initialize();
            store.SetUsername("Payer");
            store.PurchaseProduct("account.namechange", 1);
            Assert.Equal(PurchaseFailureReason.PaymentDeclined, storeFailures.Single());
            Assert.False(User.Inventory.OwnsItem(UserItemType.AccountItem, 0));
        }

        [Fact]
        public void APickFromTheCustomizationMenuIsSavedAndComesBackAtTheNextLogin()
        {
            Account("Picker").Add(ServerAccount.Character, 1, 1);
            LogIn("Picker");
            var menu = ShowView<CustomizationMenuListController>(BaseHomeSceneController.View.Customization);
            var button = menu.menuButtons.First(b => b.type == Customization.CustomizationType.Character).button;
            button.onClick.Invoke();
            Frames(20);
            button.onClick.Invoke();
            Func<CustomizationSelectionListItem> pick = () => menu.selectionPopupInstance.GetComponentsInChildren<CustomizationSelectionListItem>(true).FirstOrDefault(i => i.data.id == 1);
            Run(() => pick() != null);
            Run(() => !pick().loadingText.gameObject.activeSelf);
            pick().toggle.isOn = true;
            Run(() => Account("Picker").Selections.StartsWith("1,"));

            LogIn("Picker");
            Assert.Equal(1, User.Selections.character);
        }

        [Fact]
        public void AnEquippedScrollIsSaved()
        {
            Account("Scribe").Add(ServerAccount.Scroll, 0, 2);
            LogIn("Scribe");
            var menu = ShowView<CustomizationMenuListController>(BaseHomeSceneController.View.Customization);
            menu.transform.Find("ScrollsButton").GetComponent<Button>().onClick.Invoke();
            var popup = menu.GetComponentInChildren<CustomizationScrollPopupController>();
            Frames(3);
            popup.GetComponentsInChildren<CustomizationSelectionListItem>().First(i => i.data.id == 0).toggle.isOn = true;
            popup.OnActionButtonClick();
            Run(() => Account("Scribe").Selections.Contains(",0,-2,-2,"));
            Assert.Equal(0, User.Selections.scrolls[0]);
        }

        /// Clicks the cauldron's picture of that name once it shows.
        static void ClickCauldron(CauldronViewController view, string name)
        {
            Func<XmlImageController> find = () => view.GetComponentsInChildren<XmlImageController>().FirstOrDefault(i => i.name == name);
            Run(() => find() != null);
            Assert.True(UnityEngine.EventSystems.EventSystem.current.Click(find().gameObject));
        }

        [Fact]
        public void TheCauldronBrewsPotionsAndItsFullBrewIsCollectedForItsPrize()
        {
            LogIn("Brewer");
            var view = ShowView<CauldronViewController>(BaseHomeSceneController.View.Cauldron);
            Cauldron cauldron = GlobalServiceLocator.CauldronService.CurrentCauldron;
            ClickCauldron(view, "Balloon");
            Run(() => cauldron.Progress == 1 && User.UserInfo.CurrencyTotal[CurrencyType.MeritPoints] == 510);

            Run(() => view.GetComponentsInChildren<Transform>().Any(t => t.name == "PotionSpecializationBalloonPanel"));
            ClickCauldron(view, "Potion");
            ClickCauldron(view, "Yes");
            Run(() => cauldron.CauldronType == 2 && TownPoints == 950);

            Account("Brewer").Cauldron.Progress = 7;
            Account("Brewer").Cauldron.CooldownEnd = DateTime.MinValue;
            GlobalServiceLocator.CauldronService.RequestCauldronStatus(true);
            ClickCauldron(view, "Balloon");
            Run(() => cauldron.IsComplete && TownPoints == 1050);
            Assert.True(User.Inventory.OwnsItem(UserItemType.LobbyIcon, 2));
        }

        [Fact]
        public void TheDailyPotionMovesOnWhenItsAwardPanelHasNoLabel()
        {
            LogIn("Unlabelled");
            var view = ShowView<CauldronViewController>(BaseHomeSceneController.View.Cauldron);
            Func<TMPro.TextMeshProUGUI> label = () => view.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).FirstOrDefault(t => t.transform.parent.name == "MPAwardPanel");
            Run(() => label() != null);
            UnityEngine.Object.DestroyImmediate(label());
            ClickCauldron(view, "Balloon");
            Run(() => view.GetComponentsInChildren<Transform>().Any(t => t.name == "PotionSpecializationBalloonPanel"));
        }

        [Fact]
        public void TheDailyPotionWaitsForTheCooldown()
        {
            LogIn("Eager");
            ICauldronService cauldron = GlobalServiceLocator.CauldronService;
            cauldron.PurchasePotion(GameServer::GameServer.Session.FreePotionProduct);
            cauldron.PurchasePotion(GameServer::GameServer.Session.FreePotionProduct);
            cauldron.RequestCauldronStatus();
            Run(() => cauldron.CurrentCauldron.Progress == 1 && cauldron.CooldownTimeRemaining > 0);
            Frames(10);
            Assert.Equal(1, Account("Eager").Cauldron.Progress);
            Assert.Equal(510, Account("Eager").MeritPoints);
        }

        [Fact]
        public void APotionTheBalanceCannotCoverIsRefused()
        {
            Account("Broke").TownPoints = 10;
            LogIn("Broke");
            GlobalServiceLocator.CauldronService.PurchasePotion("tp.potion.1");
            Run(() => results_.Count == 1);
            Assert.Equal(ProductPurchaseResult.ResultCode.InsufficientFunds, results_[0].Code);
            Assert.Equal(1, GlobalServiceLocator.CauldronService.CurrentCauldron.CauldronType);
        }

        [Fact]
        public void AchievementsBrowseByGenreAndRoleWithTheEarnedOnesMarked()
        {
            LogIn("Achiever");
            var view = ShowView<AchievementsViewController>(BaseHomeSceneController.View.Achievements);
            var shown = view.contentPanel.ListItems.Cast<AchievementsContentItem>().ToList();
            Assert.Equal(new[] { 1, 2 }, shown.Select(i => i.Data.id));
            Assert.Equal(new[] { false, true }, shown.Select(i => i.unearnedOverlay.gameObject.activeSelf));

            var mafia = view.categoryPanel.ListItems.Cast<AchievementsGenreListItem>().First(g => g.Data.id == "mafia");
            mafia.genreButton.GetComponent<Button>().onClick.Invoke();
            Frames(2);
            Assert.Equal(new[] { 3, 4 }, view.contentPanel.ListItems.Select(i => i.Data.id));
            mafia.GetComponentsInChildren<AchievementsRoleButton>().First(r => r.Data.name == "Godfather").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(3, view.contentPanel.ListItems.Single().Data.id);
        }

        [Fact]
        public void TheCustomizationAndRankedProfilesOpen()
        {
            LogIn("Profiled");
            Home.ReferAFriendHandler();
            Frames(3);
            Assert.Equal("Profiled", Home.GetComponentInChildren<CustomizationProfilePopupController>().userName.text);

            var ranked = ShowView<RankedProfileController>(BaseHomeSceneController.View.Statistics);
            ranked.Initialize();
            Assert.Equal("0/50", ranked.gamesUntilRankedNumLabel.text);
            ranked.tabToggles[(int)PermissionLevel.Coven].isOn = true;
            Assert.True(ranked.noCovenPanel.activeSelf);
        }

        [Fact]
        public void ACodeIsRedeemedOnceAndAnUnknownOneFails()
        {
            LogIn("Redeemer");
            var failures = new List<RedeemResult>();
            User.OnRedeemFailed += failures.Add;
            GlobalServiceLocator.ShopService.Redeem("FREEICON");
            Run(() => User.Inventory.OwnsItem(UserItemType.LobbyIcon, 1));
            GlobalServiceLocator.ShopService.Redeem("FREEICON");
            GlobalServiceLocator.ShopService.Redeem("NOSUCHCODE");
            Run(() => failures.Count == 2);
            Assert.Equal(new[] { RedeemResult.AlreadyUsed, RedeemResult.Failed }, failures);
        }
    }
}
