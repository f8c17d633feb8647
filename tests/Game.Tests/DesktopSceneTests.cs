/*
 * Starts the game server's Listener in process and boots the client against it. The tests drive
 * the desktop home the way a player would, through button clicks, toggles and a slider, then check
 * the controllers and the saved settings. Each test logs in first: LogIn boots the engine, waits
 * for the login scene and ready services, sends a login, and waits for the home scene.
 */
extern alias GameServer;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Listener = GameServer::GameServer.Listener;

namespace Game.Tests
{
    /// What the desktop home holds, as the player builds it, logged in against the game server's stand-in:
    /// the desktop settings panel and the profile popup's tabs.
    [Collection("Engine")]
    public class DesktopSceneTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port; LogIn reads the chosen one back from
        /// Port.
        /// </summary>
        readonly Listener server_ = new Listener(0);
        BigHomeSceneController home_;

        public DesktopSceneTests()
        {
            server_.Start();
        }

        /// Nothing of the program is left running to go back to the login scene once the server stops.
        public void Dispose()
        {
            Engine.Reset();
            server_.Stop();
        }

        static void Run(Func<bool> until)
        {
            // Frames.Run returns false when the condition is not met within its limit, and the
            // test then fails with the message timed out.
            Assert.True(Frames.Run(until, 20), "timed out");
        }

        void LogIn(string name)
        {
            Frames.Boot(server_.Port.ToString());
            Run(() => GlobalServiceLocator.IsReady && SceneManager.GetActiveScene().name == "BigLogin");
            GlobalServiceLocator.UserService.Login(name, "pw", Client.LoginType.Mobile, 1);
            // The predicate also stores the controller in home_. Waiting for a non-empty play
            // button label means the home has filled in its UI, not just been created.
            Run(() => (home_ = UnityEngine.Object.FindObjectOfType<BigHomeSceneController>()) != null && home_.PlayButtonLabel.text.Length > 0);
        }

        [Fact]
        public void TheDesktopSettingsPanelChangesTheDesktopSettings()
        {
            // Saved preferences are cleared before and after, so the value checked below comes
            // from this test and does not carry into others.
            PlayerPrefs.DeleteAll();
            LogIn("Dora");
            // The click is invoked on the button's onClick directly, with no input events.
            home_.BurgerMenu.transform.Find("BurgerButton").GetComponent<Button>().onClick.Invoke();
            var settings = Assert.IsType<BigSettingsController>(home_.BurgerMenu.SettingsPanel);
            Assert.True(settings.gameObject.activeInHierarchy);
            Assert.Equal(3, settings.tutorialBehaviorDropdown.options.Count);
            Assert.NotEmpty(settings.queueLanguageDropdown.options);

            settings.AutoexpandEnabledToggle.isOn = true;
            settings.AntiAliasSlider.value = 2;
            Assert.True(GlobalServiceLocator.UserService.Settings.AutoexpandEnabled);
            Assert.Equal(2, GlobalServiceLocator.UserService.Settings.AntiAliasing);
            // Slider value 2 is stored as AntiAliasing 2 and shown as 4x.
            Assert.Equal("4x", settings.AntiAliasText.text);

            // The saved toggle is checked only after the burger menu is toggled. Its key joins the
            // prefix and the setting's enum name, and true is stored as 1.
            home_.BurgerMenu.RequestToggleBurgerMenu();
            Assert.Equal(1, PlayerPrefs.GetInt(UserSettings.USER_SETTING_KEY_PREFIX + UserSettings.Type.AutoexpandEnabled));
            PlayerPrefs.DeleteAll();
        }

        [Fact]
        public void TheProfilePopupsTabsShowTheAccountsCurrenciesScrollsAndAccountItems()
        {
            LogIn("Ezra");
            FriendReferralProfileController referrals = home_.friendReferralProfileController;
            Assert.False(referrals.gameObject.activeInHierarchy);

            home_.ReferAFriendHandler();
            CustomizationProfilePopupController popup = home_.profilePopupPrefab;
            var currencies = popup.GetComponentInChildren<CustomizationProfileCurrencyPanelController>();
            Assert.Equal("1000", currencies.TownPointLabel.text);
            Assert.Equal("500", currencies.MeritPointLabel.text);
            Assert.True(referrals.gameObject.activeInHierarchy);

            GameObject[] tabs = popup.RAFScrollsTauntsTabViewController.Tabs;
            // Turning on tab 1's toggle hides the referral panel and shows the scroll list, which
            // may fill over later frames, hence the wait.
            tabs[1].GetComponent<Toggle>().isOn = true;
            Assert.False(referrals.gameObject.activeInHierarchy);
            var scrolls = popup.GetComponentInChildren<CustomizationProfileShopItemListController>();
            Run(() => scrolls.Count > 0);
            // Single asserts that exactly one scroll has a non-zero quantity.
            var owned = scrolls.ListItems.Cast<CustomizationProfileShopListItem>().Single(i => i.quantityText.text != "0");
            Assert.Equal(0, owned.data_.id);
            Assert.Equal("1", owned.quantityText.text);

            // Tab 4 hides the scrolls and shows the account items.
            tabs[4].GetComponent<Toggle>().isOn = true;
            Assert.False(scrolls.gameObject.activeInHierarchy);
            var accountItems = popup.GetComponentInChildren<CustomizationAccountListController>();
            Assert.Contains(accountItems.ListItems, i => ((CustomizationAccountListItem)i).nameText.text == "Web Premium");
        }
    }
}
