/*
 * Drives the game's login scene frame by frame against an in-process game server Listener,
 * checking login, remember-me, registration, Steam linking, terms of use and XML popups. Each test
 * boots the program with Start, acts through the scene controller's click handlers, and calls Run
 * to advance frames until a condition holds. The constructor and Dispose both clear the login
 * PlayerPrefs, so no test sees another's remembered credentials, and the patch-notes version is
 * preset so that popup stays away unless a test removes it. The Engine collection keeps these
 * tests from running in parallel with others in that collection.
 */
extern alias GameServer;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Listener = GameServer::GameServer.Listener;

namespace Game.Tests
{
    /// The login scene as the player starts it, against the game server's stand-in in-process. The build is
    /// Steam's and Steam is not running, so the name-and-password jobs run as the web build would.
    [Collection("Engine")]
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Every PlayerPrefs key the login scene reads or writes in these tests; cleared before and
        /// after each one.
        /// </summary>
        static readonly string[] Prefs = { "Login.Username", "Login.Password", "Login.RememberMe", "Login.IsCrypt", "Login.C", "Login.I", "AppSetting.LastPatchNotesVersionSeen" };
        /// <summary>
        /// Port 0 lets the listener take any free port; Start passes the one it got, read from
        /// Port.
        /// </summary>
        readonly Listener server_ = new Listener(0);
        BigLoginSceneController login_;

        public LoginTests()
        {
            // The server must listen before any test boots the program and connects.
            server_.Start();
            foreach (string key in Prefs) PlayerPrefs.DeleteKey(key);
            // Marks the patch notes as seen so their popup does not cover the login scene; only
            // the patch-notes test removes it again before booting.
            PlayerPrefs.SetString("AppSetting.LastPatchNotesVersionSeen", "1.0.0");
        }

        public void Dispose()
        {
            // Disconnects only when the service locator is ready, since a test may fail before
            // booting finished.
            if (GlobalServiceLocator.IsReady) GlobalServiceLocator.NetworkService.Disconnect();
            server_.Stop();
            foreach (string key in Prefs) PlayerPrefs.DeleteKey(key);
        }

        static void Run(Func<bool> until)
        {
            // Fails the test if Frames.Run gives up before the condition turns true.
            Assert.True(Frames.Run(until, 20), "timed out");
        }

        /// The program started up to its login scene (whose Start hides the unsupported Facebook button).
        void Start(Client.Platform platform = Client.Platform.STEAM)
        {
            // Boots with the listener's port so the client connects to this test's server.
            Frames.Boot(server_.Port.ToString());
            // Assigns login_ as a side effect, and waits past the controller's Start, which the
            // hidden Facebook button shows has run.
            Run(() => (login_ = UnityEngine.Object.FindObjectOfType<BigLoginSceneController>()) != null && !login_.FacebookButtonGO.activeSelf);
            // Set after the scene is up, so it governs the clicks that follow.
            ApplicationController.ApplicationContext.PlatformConfig.Platform = platform;
        }

        static bool Dialog(string message)
        {
            // Exact match on the dialog's message, so callers pass the localized text.
            return UnityEngine.Object.FindObjectsOfType<DialogController>().Any(d => d.message.text == message);
        }

        static string Text(string key)
        {
            return GlobalServiceLocator.LocalizationService.GetLocalizedString(key);
        }

        void LogIn(string username, string password, bool remember)
        {
            login_.UsernameField.text = username;
            login_.PasswordField.text = password;
            login_.RememberMe.isOn = remember;
            // The click handler reads these fields and the remember toggle at the moment of the
            // click.
            login_.HandleClickLogin();
        }

        static bool AtHome()
        {
            // Both must hold: logged in and the BigHome scene active.
            return GlobalServiceLocator.UserService.IsLoggedIn && SceneManager.GetActiveScene().name == "BigHome";
        }

        void Register(string username, string password)
        {
            // Register first shows the terms; agreeing reveals the form that is filled next.
            login_.HandleClickRegister();
            login_.HandleOnClickTOSAgree(true);
            RegistrationController form = login_.registrationController;
            form.RegisterUsername.text = username;
            form.RegisterPassword.text = password;
            // The confirmation matches the password so the form can submit.
            form.PasswordConfirm.text = password;
            form.Email.text = username + "@example.com";
            form.HandleClickSubmitRegistration();
        }

        [Fact]
        public void ALoginReachesHomeAndRememberMeFillsTheNextStart()
        {
            // Web platform so the name-and-password login goes through rather than the Steam
            // check.
            Start(Client.Platform.WEB);
            // Waits for the home-page music as a sign the scene finished loading.
            Run(() => login_.IsMusicPlaying("Sound/Home/HomepageMusic"));
            LogIn("Ann", "secret123", true);
            Run(AtHome);

            // A second boot reads the prefs this login saved; the constructor cleared them, so
            // these values can only come from remember-me.
            Start();
            Assert.Equal("Ann", login_.UsernameField.text);
            Assert.Equal("secret123", login_.PasswordField.text);
            Assert.True(login_.RememberMe.isOn);
        }

        [Fact]
        public void TheDesignAutoLoginUsesTheNameAndPasswordTheLoginSceneRemembered()
        {
            Start(Client.Platform.WEB);
            LogIn("Ann", "secret123", true);
            Run(AtHome);
            Start();

            // The design-mode controller logs in on its own from what the login scene stored, with
            // no field filled here.
            new GameObject("Design").AddComponent<DesignModeLoginController>();

            Run(AtHome);
            Assert.Equal("Ann", GlobalServiceLocator.UserService.UserInfo.Username);
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldIsRefusedWithItsDialog()
        {
            server_.Register("Ann", "secret123");
            Start(Client.Platform.WEB);

            LogIn("Ann", "", false);
            // Checked without Run: the empty-field check happens on click, before any server round
            // trip.
            Assert.True(Dialog(Text("GUI_LOGIN_ERROR_EMPTYERROR")));

            LogIn("Ann", "wrong-password", false);
            // The wrong password needs the server's answer, so frames run until its dialog shows.
            Run(() => Dialog(Text("GUI_INVALID_USERNAME_OR_PASSWORD")));
            Assert.False(GlobalServiceLocator.UserService.IsLoggedIn);
        }

        [Fact]
        public void OnSteamWithSteamNotRunningTheLoginAndSteamButtonsShowWhy()
        {
            Start();

            LogIn("Ann", "secret123", true);
            // On Steam with Steam not running, the name-and-password login is refused on the
            // client.
            Assert.True(Dialog(Text("GUI_LOGIN_ERROR_NOT_ON_STEAM")));
            login_.HandleClickSteamLogin();
            // Checked with Contains, so the Steam error dialog's text may hold more than this
            // string.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<DialogController>(), d => d.message.text.Contains(Text("GUI_LOGIN_ERROR_STEAM_INVALID")));
            // The Steam button stays usable after the error.
            Assert.True(login_.SteamButton.interactable);
        }

        [Fact]
        public void ANewNameRegistersThenLogsIn()
        {
            Start(Client.Platform.WEB);

            Register("Newcomer", "secret123");

            Run(AtHome);
            Assert.Equal("Newcomer", GlobalServiceLocator.UserService.UserInfo.Username);
        }

        [Fact]
        public void ATakenNameIsRefused()
        {
            server_.Register("Ann", "secret123");
            Start(Client.Platform.WEB);

            // Lower-case "ann" is still refused against the registered "Ann", so the name check
            // ignores case.
            Register("ann", "other12345");

            Run(() => Dialog(Text("GUI_ERROR_REG_3")));
            // The submit button is enabled again after the refusal so the form can be resent.
            Assert.True(login_.registrationController.SubmitButton.interactable);
            Assert.False(GlobalServiceLocator.UserService.IsLoggedIn);
        }

        [Fact]
        public void LinkingSteamFailsWithAWrongPasswordAndSucceedsWithTheRightOne()
        {
            server_.Register("Ann", "secret123");
            Start();
            // As the server's "not linked" answer leaves it: connected, with Steam's id and ticket.
            LinkingController linking = login_.linkingController;
            // Kept inactive while its Steam id, ticket and connection are set up, then activated
            // once connected.
            linking.gameObject.SetActive(false);
            linking.SteamId = 7;
            linking.SteamToken = "ticket";
            bool connected = false;
            // Subscribed before Connect so the event cannot be missed.
            GlobalServiceLocator.NetworkService.OnConnected += () => connected = true;
            GlobalServiceLocator.NetworkService.Connect();
            Run(() => connected);
            linking.gameObject.SetActive(true);

            linking.UsernameField.text = "Ann";
            linking.PasswordField.text = "wrong-password";
            linking.HandleClickSubmitLink();
            // A wrong password gives the generic Steam linking error.
            Run(() => Dialog(Text("GUI_ERROR_REG_GENERIC_STEAM_LINKING_ERROR")));

            linking.PasswordField.text = "secret123";
            linking.HandleClickSubmitLink();
            // On success the linking panel deactivates itself.
            Run(() => !linking.gameObject.activeSelf);
        }

        [Fact]
        public void TheTermsOfUseLeadToTheFormOrBackToTheLogin()
        {
            Start();

            login_.HandleClickRegister();
            // Clicking register shows the terms first, not the form.
            Assert.True(login_.NoticesForm.activeSelf);
            Assert.False(login_.RegistrationForm.activeSelf);
            Assert.Equal(Text("GUI_TERMS_OF_USE_1"), login_.NoticesForm.GetComponentInChildren<TermsOfUseListItem>().TermsText.text);
            login_.HandleOnClickTOSAgree(true);
            Assert.True(login_.RegistrationForm.activeSelf);

            login_.HandleClickRegister();
            // Declining the terms leaves registration and returns to the login panel.
            login_.HandleOnClickTOSAgree(false);
            Assert.False(login_.RegistrationPanel.activeSelf);
            Assert.True(login_.LoginPanel.activeSelf);
        }

        [Fact]
        public void PatchNotesShowOncePerVersionAndTheStoryClosesOnItsButton()
        {
            // Removing the seen version makes the patch notes appear at this boot.
            PlayerPrefs.DeleteKey("AppSetting.LastPatchNotesVersionSeen");
            Start();
            XmlAssetPopup notes = null;
            Run(() => (notes = Popup()) != null);
            // The popup's first text starts with the localized patch-notes title and a space.
            Assert.StartsWith(Text("GUI_PATCH_NOTES") + " ", notes.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text);
            // Showing the notes records their version as seen, so the next Start shows none.
            Assert.Equal("1.0.0", PlayerPrefs.GetString("AppSetting.LastPatchNotesVersionSeen"));

            // The notes stay hidden this time, so the popup found below is the story's.
            Start();
            login_.HandleClickReadStory();
            XmlAssetPopup story = null;
            Run(() => (story = Popup()) != null);
            // The story button is disabled while the story is open.
            Assert.False(login_.StoryButton.interactable);
            // Clicking the story's image closes it and re-enables the button.
            EventSystem().Click(story.GetComponentInChildren<XmlImageController>().gameObject);
            Run(() => Popup() == null);
            Assert.True(login_.StoryButton.interactable);
        }

        [Fact]
        public void APopupWhoseFileIsMissingReportsTheFailure()
        {
            Start();
            XmlAssetPopup popup = new GameObject("Popup").AddComponent<XmlAssetPopup>();
            Exception failure = null;

            // The file does not exist: the promise must settle as rejected and the failure
            // callback must receive the exception.
            RSG.IPromise shown = popup.ShowPopup("XMLData/XMLAssetPopups/Missing.xml", null, null, e => failure = e);

            // Waits until the promise is no longer pending, whichever way it settled.
            Run(() => shown.CurState != RSG.PromiseState.Pending);
            Assert.Equal(RSG.PromiseState.Rejected, shown.CurState);
            Assert.NotNull(failure);
        }

        /// The popup shown (not the scene's template), once its assets have loaded.
        static XmlAssetPopup Popup()
        {
            // Requiring equal counts waits until every asset has loaded, not just the first.
            return UnityEngine.Object.FindObjectsOfType<XmlAssetPopup>().FirstOrDefault(p => p.TotalCount > 0 && p.LoadedCount == p.TotalCount);
        }

        static UnityEngine.EventSystems.EventSystem EventSystem()
        {
            return UnityEngine.EventSystems.EventSystem.current;
        }
    }
}
