/*
 * Drives the home scene through whole user flows against an in-process game server. Each test
 * boots the program with Frames.Boot pointed at the Listener's port, logs in through the user
 * service, then presses buttons, calls handlers or sends chat commands and waits on scene or
 * server state. The constructor starts the server and shortens the ranked queue, and Dispose stops
 * it and puts the queue time back, which also undoes a test that changes QueueSeconds itself. Run
 * is the wait that the helpers and tests share, turning a false result from Frames.Run into a
 * failed "timed out" assertion. LogIn comes first in each test because PickMode, Dialog and the
 * assertions read home_ and the global services it fills in.
 */
extern alias GameServer;
extern alias Player;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Listener = GameServer::GameServer.Listener;
using ServerSession = GameServer::GameServer.Session;
using View = BaseHomeSceneController.View;

namespace Game.Tests
{
    /// The home scene as the player runs it, logged in against the game server's stand-in in-process.
    [Collection("Engine")]
    public class HomeTests : IDisposable
    {
        /// <summary>
        /// Port 0 is passed in, and the port actually used is read back from server_.Port when
        /// booting, so the test never fixes a port number itself.
        /// </summary>
        readonly Listener server_ = new Listener(0);
        /// <summary>
        /// Set by LogIn to the home controller found after login and replaced on each further LogIn
        /// call; it is null until the first one.
        /// </summary>
        BigHomeSceneController home_;

        public HomeTests()
        {
            server_.Start();
            // QueueSeconds is static on the server session type, so it affects every session. The
            // shared Engine collection keeps these tests from running in parallel with one
            // another, and Dispose sets the value back to 3.
            ServerSession.QueueSeconds = 1;
        }

        public void Dispose()
        {
            server_.Stop();
            ServerSession.QueueSeconds = 3;
        }

        static void Run(Func<bool> until)
        {
            // Hands the condition and the value 20 to Frames.Run. The condition may assign to
            // captured locals, which is how Find, PickMode and Dialog pass their results out of
            // the wait.
            Assert.True(Frames.Run(until, 20), "timed out");
        }

        static T Find<T>() where T : UnityEngine.Object
        {
            T found = null;
            // Each FindObjectOfType result is stored in found before it is tested, so when the
            // wait succeeds found holds the object that satisfied it.
            Run(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null);
            return found;
        }

        /// The program started anew (its saved settings kept) and logged in as that user, on the home scene.
        void LogIn(string name)
        {
            Frames.Boot(server_.Port.ToString());
            // Waits until the locator exists, application start-up reports complete and the login
            // scene is active before logging in.
            Run(() => GlobalServiceLocator.IsReady && GlobalServiceLocator.ApplicationService.IsServiceInitializationComplete && SceneManager.GetActiveScene().name == "BigLogin");
            GlobalServiceLocator.UserService.Login(name, "pw", Client.LoginType.Mobile, 1);
            home_ = Find<BigHomeSceneController>();
            // Finding the home controller alone is not taken as the end of login; the test also
            // waits for the play button label to have text.
            Run(() => home_.PlayButtonLabel != null && home_.PlayButtonLabel.text.Length > 0);
        }

        /// Opens the game mode page and picks the first mode of the type at that index.
        void PickMode(int type)
        {
            home_.PlayHandler();
            GameTypeListController types = home_.GameModeController.GameTypeList;
            // Waiting for more than type entries keeps SelectItem in range; for example,
            // PickMode(2) waits for at least three game types.
            Run(() => types.Count > type);
            types.SelectItem(type);
            GameModeListItem mode = null;
            // The modes appear beneath the selected type's list item, and GetComponentInChildren
            // returns the first one found, which is the mode that gets picked.
            Run(() => (mode = types.ListItems[type].GetComponentInChildren<GameModeListItem>()) != null);
            // One 1/30 s engine frame runs so the new mode item has been through a frame before it
            // is pressed.
            Engine.Tick(1f / 30f);
            mode.button.Press();
        }

        /// The dialog whose title or message is that string table entry.
        DialogController Dialog(string key)
        {
            // The key is localized first so the match is made against the text shown, not the key.
            string text = GlobalServiceLocator.LocalizationService.GetLocalizedString(key);
            DialogController dialog = null;
            // Title and message are joined before searching, so a key used for either part
            // matches. With several matching dialogs, the first that FindObjectsOfType returns is
            // taken.
            Run(() => (dialog = UnityEngine.Object.FindObjectsOfType<DialogController>().FirstOrDefault(d => (d.title.text + d.message.text).Contains(text))) != null);
            return dialog;
        }

        [Fact]
        public void TheHomeShowsTheAccountAndSwitchesViews()
        {
            LogIn("Alice");
            AccountInfoController account = Find<AccountInfoController>();
            // Waits for the account name label rather than asserting at once, then checks the
            // balances the test expects for Alice: 1000 paid currency and 500 merit points.
            Run(() => account.accountNameLabel.text == "Alice");
            Assert.Equal("1000", account.paidCurrencyLabel.text);
            Assert.Equal("500", home_.CurrencyController.MeritPointLabel.text);

            // PlayHandler shows the game mode page and BackHandler hides it again, which must
            // leave the first view of the Home view state active.
            home_.PlayHandler();
            Assert.True(home_.GameModeController.gameObject.activeSelf);
            home_.BackHandler();
            Assert.False(home_.GameModeController.gameObject.activeSelf);
            Assert.True(home_.ViewStates[View.Home].Views[0].activeSelf);
        }

        [Fact]
        public void PickingAModeAndPlayingOpensTheLobby()
        {
            LogIn("Alice");
            // The first mode of type 0 is expected to be Classic, and playing it must make a lobby
            // in which Alice is host.
            PickMode(0);
            Assert.Equal("Classic", home_.GameModeController.SelectedMode.Name);
            home_.GameModeController.HandleClickPlay();

            // Find waits until the lobby scene controller exists, which marks the change of scene.
            BigLobbySceneController lobby = Find<BigLobbySceneController>();
            Assert.True(GlobalServiceLocator.LobbyService.CurrentLobby.IAmHost);
        }

        [Fact]
        public void PlayingWithNoModeAsksForOne()
        {
            LogIn("Alice");
            // Play is pressed without picking a mode, so a select-mode dialog must appear while
            // the current lobby holds no game mode.
            home_.PlayHandler();
            home_.GameModeController.HandleClickPlay();

            Dialog("GUI_SELECT_GAME_MODE");
            Assert.Null(GlobalServiceLocator.LobbyService.CurrentLobby.GameMode);
        }

        [Fact]
        public void TheRankedQueueOffersAMatchThatOpensTheLobbyWhenAccepted()
        {
            LogIn("Alice");
            // Type index 2 is the one the later assertions expect to queue for ranked play.
            PickMode(2);
            home_.GameModeController.HandleClickPlay();
            // The queue timer label turning active shows the client entered the queue; the
            // constructor's QueueSeconds of 1 keeps the wait for the match offer short.
            Run(() => home_.RankedQueueTimerLabel.gameObject.activeSelf);

            AcceptRankedPopupController popup = Find<AcceptRankedPopupController>();
            // button1 accepts the offer, and the lobby that opens must have the ranked lobby type.
            popup.button1.Press();

            Find<BigLobbySceneController>();
            Assert.Equal(LobbyType.Ranked, GlobalServiceLocator.LobbyService.CurrentLobby.GameMode.LobbyType);
        }

        [Fact]
        public void DecliningAMatchBarsTheQueueForAWhile()
        {
            LogIn("Alice");
            PickMode(2);
            home_.GameModeController.HandleClickPlay();
            // button2 declines the offer; a timeout popup must then appear and the queue timer
            // must be hidden.
            Find<AcceptRankedPopupController>().button2.Press();

            RankedTimeoutPopupController timeout = Find<RankedTimeoutPopupController>();
            Assert.False(home_.RankedQueueTimerLabel.gameObject.activeSelf);
            // Object.Destroy takes effect at the end of the frame, so the test waits until no
            // timeout popup is left. Otherwise Find below could return the old popup.
            UnityEngine.Object.Destroy(timeout.gameObject);
            Run(() => UnityEngine.Object.FindObjectOfType<RankedTimeoutPopupController>() == null);

            // Joining the same mode again while barred must bring the timeout popup back and leave
            // the user out of the ranked queue.
            GlobalServiceLocator.LobbyService.JoinGame(home_.GameModeController.SelectedMode.Id);
            Find<RankedTimeoutPopupController>();
            Assert.False(GlobalServiceLocator.LobbyService.IsInRankedQueue);
        }

        [Fact]
        public void TheQueueCanBeLeftBeforeAMatch()
        {
            // Raised to 30 so the player is still queued when the leave dialog is answered;
            // Dispose sets it back to 3.
            ServerSession.QueueSeconds = 30;
            LogIn("Alice");
            PickMode(2);
            home_.GameModeController.HandleClickPlay();
            Run(() => GlobalServiceLocator.LobbyService.IsInRankedQueue);

            // Pressing play while queued asks whether to leave the queue, and button1 of that
            // dialog is pressed to leave.
            home_.PlayHandler();
            Dialog("GUI_RANKED_EXIT_QUEUE_TITLE").button1.Press();

            Run(() => !GlobalServiceLocator.LobbyService.IsInRankedQueue);
            // After leaving, the play button must read the localized GUI_PLAY_BUTTON text again.
            Assert.Equal(GlobalServiceLocator.LocalizationService.GetLocalizedString("GUI_PLAY_BUTTON"), home_.PlayButtonLabel.text);
        }

        [Fact]
        public void SettingsAreSentToTheServerAndKeptForTheNextStart()
        {
            // PlayerPrefs is cleared before and after, so values saved by other tests cannot
            // decide the music toggle here and the muted setting saved here does not reach later
            // tests.
            PlayerPrefs.DeleteAll();
            LogIn("Alice");
            home_.BurgerMenu.RequestToggleBurgerMenu();
            Toggle music = home_.BurgerMenu.SettingsPanel.MusicEnabledToggle;
            // The music toggle is expected to start on once the menu is open; it is switched off
            // and the menu is closed again.
            Run(() => music.isOn);
            music.isOn = false;
            home_.BurgerMenu.RequestToggleBurgerMenu();

            // The settings array is read once for Alice's account. The wait then checks the byte
            // at the MusicMuted enum value less one (index 3 if MusicMuted were 4) for the value
            // 2.
            byte[] kept = server_.SettingsOf(server_.AccountId("Alice"));
            Run(() => kept[(int)UserSettings.Type.MusicMuted - 1] == 2);

            // The second LogIn boots the program again, and MusicMuted must then be true in the
            // user service's settings.
            LogIn("Alice");
            Assert.True(GlobalServiceLocator.UserService.Settings.MusicMuted);
            PlayerPrefs.DeleteAll();
        }

        [Fact]
        public void ARequiredNameChangeChecksTheNameAndChangesIt()
        {
            // Looks up Alice's account id before Smurf123 logs in; the check of "Alice" below
            // expects that name to be unavailable.
            server_.AccountId("Alice");
            LogIn("Smurf123");
            PickMode(0);
            home_.GameModeController.HandleClickPlay();
            // Playing as Smurf123 brings a dialog saying a name change is required, and button1 of
            // it leads to the name change popup.
            Dialog("GUI_ACCOUNT_NAME_CHANGE_REQUIRED").button1.Press();

            NameChangePopupController popup = null;
            // Of all name change popups, the one taken has a close button that exists but is
            // hidden.
            Run(() => (popup = UnityEngine.Object.FindObjectsOfType<NameChangePopupController>().FirstOrDefault(p => p.CloseButton != null && !p.CloseButton.activeSelf)) != null);
            popup.nameInputField.text = "Alice";
            popup.OnValueChanged("Alice");
            popup.OnCheckNameClick();
            // For "Alice" the check must show the unavailable image and keep the action button
            // disabled.
            Run(() => popup.UnavailableImage.activeSelf);
            Assert.False(popup.actionButton.interactable);

            popup.nameInputField.text = "Salem";
            popup.OnValueChanged("Salem");
            popup.OnCheckNameClick();
            // "Salem" must pass the check and enable the action button. Pressing it must rename
            // the user, and the server must then hold an online session under the new name.
            Run(() => popup.actionButton.interactable);
            popup.OnActionButtonClick();

            Run(() => GlobalServiceLocator.UserService.UserInfo.Username == "Salem");
            Assert.NotNull(server_.Online("Salem"));
        }

        [Fact]
        public void ANameChangeIsRefusedWithoutTheItemOrTheRequirement()
        {
            LogIn("Alice");
            NameChangeResultCode? result = null;
            // The handler is attached before the request so the result cannot be missed. Alice
            // neither owns a name change nor is required to change, so DoesNotOwnNameChange is
            // expected and the username stays Alice.
            GlobalServiceLocator.UserService.OnNameChangeResult += r => result = r;
            GlobalServiceLocator.UserService.ChangeUserName("Zed");

            Run(() => result != null);
            Assert.Equal(NameChangeResultCode.DoesNotOwnNameChange, result);
            Assert.Equal("Alice", GlobalServiceLocator.UserService.UserInfo.Username);
        }

        [Fact]
        public void ACaptchaIsAnsweredBeforeTheGame()
        {
            // Logging in as BotAnna is expected to make playing ask for a captcha; the wait on the
            // question label makes sure a question has arrived before answering.
            LogIn("BotAnna");
            PickMode(0);
            home_.GameModeController.HandleClickPlay();
            CaptchaPopupController captcha = Find<CaptchaPopupController>();
            Run(() => captcha.questionLabel.text.Length > 0);

            // "8" must be rejected, showing the failure image and leaving no game mode chosen. "7"
            // must then be accepted and open the lobby.
            captcha.answerInputField.text = "8";
            captcha.OnValueChanged("8");
            captcha.OnSubmitClick();
            Run(() => captcha.failureImage.activeSelf);
            Assert.Null(GlobalServiceLocator.LobbyService.CurrentLobby.GameMode);

            captcha.answerInputField.text = "7";
            captcha.OnValueChanged("7");
            captcha.OnSubmitClick();
            Find<BigLobbySceneController>();
        }

        [Fact]
        public void BuyingPremiumReachesTheStoreWhichDoesNotPay()
        {
            LogIn("Alice");
            home_.ShowPremiumPopup();
            PremiumPopupController premium = Find<PremiumPopupController>();
            premium.HandleBuyPremiumClick();

            // The key is built from the enum's integer value, for example
            // GUI_INTERNAL_FAILURE_PURCHASE_3 if StoreNotInitialized were 3. The purchase must
            // fail this way and the user must not become premium.
            Dialog("GUI_INTERNAL_FAILURE_PURCHASE_" + (int)ProductPurchaseInternalFailureReason.StoreNotInitialized);
            Assert.False(GlobalServiceLocator.UserService.IsPremiumUser());
        }

        [Fact]
        public void TheSteamLinkPopupStaysAwayOnceRefusedUnlessAskedFor()
        {
            LogIn("Alice");
            // With false, the popup is expected to appear only while the user has not refused it.
            // Refusing with the don't-show-again toggle on must clear DisplaySteamPromoPopup,
            // after which false shows nothing and true still shows the popup.
            home_.homeSteamController.ShowSteamLinkPopup(false);
            SteamLinkPopupController popup = Find<SteamLinkPopupController>();
            popup.DontShowAgainToggle.isOn = true;
            popup.HandleNoButtonClick();
            Run(() => UnityEngine.Object.FindObjectOfType<SteamLinkPopupController>() == null);
            Assert.False(GlobalServiceLocator.UserService.Settings.DisplaySteamPromoPopup);

            home_.homeSteamController.ShowSteamLinkPopup(false);
            Assert.Null(UnityEngine.Object.FindObjectOfType<SteamLinkPopupController>());
            home_.homeSteamController.ShowSteamLinkPopup(true);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<SteamLinkPopupController>());
        }

        [Fact]
        public void ARestrictedAccountIsAskedToLinkSteamOnPlayUntilTheRestrictionIsToggledOff()
        {
            LogIn("Alice");
            // The restriction is toggled through a "/system" command sent as a party chat message,
            // and the wait covers the round trip to the server.
            GlobalServiceLocator.ChatService.SendPartyMessage("/system toggleuserrestricted");
            Run(() => GlobalServiceLocator.UserService.IsRestrictedUser());
            home_.PlayHandler();
            Find<SteamLinkPopupController>();

            // A second boot checks that the restriction was kept. Toggling it off again must let
            // Play open the game mode page with no Steam link popup.
            LogIn("Alice");
            Assert.True(GlobalServiceLocator.UserService.IsRestrictedUser());
            GlobalServiceLocator.ChatService.SendPartyMessage("/system toggleuserrestricted");
            Run(() => !GlobalServiceLocator.UserService.IsRestrictedUser());
            home_.PlayHandler();
            Run(() => home_.GameModeController.gameObject.activeInHierarchy);
            Assert.Null(UnityEngine.Object.FindObjectOfType<SteamLinkPopupController>());
        }

        [Fact]
        public void AGrantedAchievementIsEarnedAndMarkedInTheAchievementsView()
        {
            LogIn("Alice");
            var system = new System.Collections.Generic.List<string>();
            // System replies are collected so the test knows when the server has answered the
            // non-numeric "two", which must grant nothing; only then is the numeric form sent.
            GlobalServiceLocator.ChatService.OnSystemMessageReceived += system.Add;
            GlobalServiceLocator.ChatService.SendPartyMessage("/system grantachievement two");
            Run(() => system.Count == 1);
            Assert.DoesNotContain(2, GlobalServiceLocator.UserService.EarnedAchievements);

            GlobalServiceLocator.ChatService.SendPartyMessage("/system grantachievement 2");
            Run(() => GlobalServiceLocator.UserService.EarnedAchievements.Contains(2));
            home_.AchievementsHandler();
            AchievementsViewController view = Find<AchievementsViewController>();
            // The achievements view must list two items and show the unearned overlay on none of
            // them.
            Run(() => view.contentPanel.ListItems.Count == 2);
            Assert.All(view.contentPanel.ListItems.Cast<AchievementsContentItem>(), i => Assert.False(i.unearnedOverlay.gameObject.activeSelf));
        }

        [Fact]
        public void TheLiveTilesShowTheShippedTilesAndATileDoesWhatItsDataSays()
        {
            LogIn("Alice");
            LiveTilesController tiles = Find<LiveTilesController>();
            // The first page of the shipped tiles is titled Featured and the next Welcome; after
            // paging, the pips must show the second of two pages selected.
            Run(() => tiles.TitleText.text == "Featured");
            tiles.HandleClickNextPage();
            Run(() => tiles.TitleText.text == "Welcome");
            Assert.Equal(new[] { false, true }, tiles.PipContainer.GetComponentsInChildren<Toggle>().Select(t => t.isOn));

            XmlImageController tile = Find<XmlImageController>();
            // The click is passed a null event, and this tile's data is expected to open the
            // premium popup.
            tile.OnPointerClick(null);
            Find<PremiumPopupController>();
        }

        [Fact]
        public void APromotionFromTheServerShowsItsShippedPopup()
        {
            LogIn("Alice");
            // The promotion is delivered straight to Alice's online session as the UTF-8 bytes of
            // that comma-separated text. The popup must show a line starting "Only" in which the
            // {PRICE} placeholder has been replaced.
            server_.Online("Alice").Deliver(GameServer::Server.MessageType.PresentPromotion, System.Text.Encoding.UTF8.GetBytes("1,1,0.5,600,starter_bundle"));

            PromotionPopup promotion = Find<PromotionPopup>();
            TMPro.TextMeshProUGUI price = null;
            Run(() => (price = promotion.GetComponentsInChildren<TMPro.TextMeshProUGUI>().FirstOrDefault(t => t.text.StartsWith("Only"))) != null);
            Assert.DoesNotContain("{PRICE}", price.text);
        }

        [Fact]
        public void TheToasterOpensTheNotificationsAndGoingAfkLogsOut()
        {
            LogIn("Alice");
            // The toaster is built from the master controller's prefab rather than sent by the
            // server. Its action button on a friend request must switch the friends panel to the
            // Notifications view.
            NotificationToasterController toaster = UnityEngine.Object.Instantiate(Find<NotificationsToasterMasterController>().notificationToasterPopupPrefab);
            toaster.ShowPopup(new ToasterData(ToasterData.ToasterDataType.FriendRequest, 1, "Bob", "Friend request", "Bob wants to be friends"));
            toaster.HandleClickActionButton();
            Assert.Equal(FriendsPanelController.ViewMode.Notifications, home_.FriendsPanelController.viewMode);

            AFKDetectorController afk = home_.AFKDetectorGO.GetComponent<AFKDetectorController>();
            // The logout timer is scheduled 0.1 s ahead twice: the first firing is expected to
            // show the AFK dialog, and the second to log out and return to BigLogin.
            afk.LogoutTimer.ScheduleFor(0.1f);
            Run(() => afk.AFKDisplayDialog.activeSelf);
            afk.LogoutTimer.ScheduleFor(0.1f);
            Run(() => SceneManager.GetActiveScene().name == "BigLogin");
            Assert.False(GlobalServiceLocator.UserService.IsLoggedIn);
        }

        [Fact]
        public void TypedCommandsKeepTheSessionAndAnIdleOneIsWarnedWithTheTimerShown()
        {
            LogIn("Alice");
            AFKDetectorController afk = home_.AFKDetectorGO.GetComponent<AFKDetectorController>();
            // idle advances the engine in 0.5 s steps. Because 0.5 is exact in binary floating
            // point, idle(60) runs exactly 120 ticks and idle(300) exactly 600.
            Action<float> idle = seconds => { for (float t = 0; t < seconds; t += 0.5f) Engine.Tick(0.5f); };
            for (int minute = 0; minute < 7; minute++)
            {
                // A click command each minute for seven minutes counts as activity, so no AFK
                // dialog may appear and the home scene stays active.
                Player::Program.Run("click BigHomeSceneController/FriendsButton");
                idle(60);
            }
            Assert.False(afk.AFKDisplayDialog.activeSelf);
            Assert.Equal("BigHome", SceneManager.GetActiveScene().name);

            // Five idle minutes must then bring the dialog with its countdown shown. A call
            // command plus one frame must hide the timer without logging out.
            idle(300);
            Assert.True(afk.AFKDisplayDialog.activeSelf);
            Assert.True(afk.TimerDisplay.gameObject.activeInHierarchy);
            Player::Program.Run("call BigHomeSceneController PlayHandler");
            Engine.Tick(1f / 30f);
            Assert.False(afk.TimerDisplay.gameObject.activeInHierarchy);
            Assert.True(GlobalServiceLocator.UserService.IsLoggedIn);
        }

        [Fact]
        public void TheDatedImageIsTheOneWhoseDaysHoldToday()
        {
            LogIn("Alice");
            int today = DateTime.Now.DayOfYear;
            // The two sprites only need to be distinct objects, since Assert.Same compares
            // references.
            Sprite other = Sprite.Create(null, default, default), now = Sprite.Create(null, default, default);
            var image = new GameObject("dated").AddComponent<DatedImageController>();
            // With today as day 100, the first entry covers days 102 to 103 and the second starts
            // on day 100 with EndDay 99. LoadDatedImage must still choose the second, so its
            // sprite is expected on the Image.
            image.DatedImageList = new System.Collections.Generic.List<DatedImageController.DatedImageStruct>
            {
                new DatedImageController.DatedImageStruct { StartDay = today + 2, EndDay = today + 3, ImageToDisplay = other },
                new DatedImageController.DatedImageStruct { StartDay = today, EndDay = today - 1, ImageToDisplay = now },
            };
            image.LoadDatedImage();
            Assert.Same(now, image.GetComponent<Image>().sprite);
        }
    }
}
