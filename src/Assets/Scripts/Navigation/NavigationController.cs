/*
 * Turns service events into scene changes. Initialize waits for services, subscribes handlers for
 * login, home, lobby, game, disconnect and party events, then shows the Login scene. Before
 * switching scenes, some handlers first set shared state on ApplicationService, LobbyService or
 * GameService, such as countdown deadlines or the login notice text. The game mode stored when a
 * lobby is created is read later to time an auto-start. DestroyListeners runs at the start of
 * Initialize and again from OnDestroy, so repeated initialization does not stack duplicate
 * handlers and a destroyed controller stops receiving events.
 */
using System;
using System.Collections;
using UnityEngine;
using static GameRules;
using static GlobalServiceLocator;

public class NavigationController : MonoBehaviour
{
    public GameObject ErrorReportedPanelPrefab;
    public UserReportingScript BugReportingScript;

    /// <summary>
    /// Set by HandleServerOnLobbyCreated and read by HandleOnHostStartedGame for the lobby_start
    /// timing. While it is null, the 20-second default applies.
    /// </summary>
    GameMode lobbyGameModeForAutostart;

    // Start is called before the first frame update
    private void Start()
    {
    }

    public IEnumerator Initialize()
    {
        yield return new WaitForServiceInitialization();
        // A C# event accepts the same handler more than once. Removing first means a second
        // Initialize call does not make every handler run twice.
        DestroyListeners();

        Debug.Log("Initializing NavigationController listeners.");
        GlobalServiceLocator.UserService.OnLoginCompleted += HandleServerOnLoginCompleted;
        GlobalServiceLocator.ApplicationService.OnReturnToHome += HandleServerOnReturnToHome;
        GlobalServiceLocator.LobbyService.OnLobbyCreated += HandleServerOnLobbyCreated;
        GlobalServiceLocator.LobbyService.OnHostStartedGame += HandleOnHostStartedGame;
        GlobalServiceLocator.GameService.OnInvalidGameMode += HandleServerOnInvalidGameMode;
        GlobalServiceLocator.GameService.OnGameStarted += HandleServerOnGameStarted;
        GlobalServiceLocator.GameService.OnGameClosed += HandleServerOnGameClosed;
        NetworkService.OnDisconnected += HandleServerOnDisconnected;
        NetworkService.OnClientConnectionLost += HandleOnClientConnectionLost;
        GlobalServiceLocator.FriendService.OnPartyJoinFailed += HandleOnPartyJoinFailed;

        GlobalServiceLocator.ApplicationService.ShowScene(Scene.Login);
    }

    #region Handle Server Events
    private void HandleServerOnLoginCompleted()
    {
        Debug.Log("Login Completed");
        GlobalServiceLocator.ApplicationService.ShowScene(Scene.Home);
    }

    /// <summary>
    /// Also reached from HandleServerOnInvalidGameMode and HandleOnPartyJoinFailed. Any current
    /// party is reset before Home is shown.
    /// </summary>
    private void HandleServerOnReturnToHome()
    {
        Debug.Log("Returning to Home");

        // if we are in a party we need to leave
        if (GlobalServiceLocator.FriendService.InParty)
        {
            GlobalServiceLocator.FriendService.ResetParty();
        }

        GlobalServiceLocator.ApplicationService.ShowScene(Scene.Home);
    }

    /// <summary>
    /// Remembers the mode so a later host-started event can read its lobby_start timing.
    /// </summary>
    private void HandleServerOnLobbyCreated(bool isHost, GameMode mode)
    {
        Debug.LogFormat("Creating lobby: {0} | Is host: {1}", mode.Name, isHost);

        lobbyGameModeForAutostart = mode;
        GlobalServiceLocator.ApplicationService.ShowScene(Scene.Lobby);
    }

    /// <summary>
    /// Acts only when the current scene is neither Lobby nor BigLobby. It turns on AutoStartLobby
    /// and stores a countdown deadline on LobbyService. The deadline is 20 seconds from now, unless
    /// the remembered mode's TimingProfile has lobby_start. In that case it is that value minus
    /// one, so lobby_start 30 gives DateTime.Now plus 29 seconds. If a lobby scene is already
    /// showing, nothing is changed.
    /// </summary>
    private void HandleOnHostStartedGame()
    {
        if (GlobalServiceLocator.ApplicationService != null && GlobalServiceLocator.LobbyService != null)
        {
            Scene currentScene = GlobalServiceLocator.ApplicationService.CurrentScene;
            if (currentScene != Scene.Lobby && currentScene != Scene.BigLobby)
            {
                GlobalServiceLocator.LobbyService.AutoStartLobby = true;
                int secondsUntilStart = 20;
                if (lobbyGameModeForAutostart != null && lobbyGameModeForAutostart.TimingProfile != null && lobbyGameModeForAutostart.TimingProfile.ContainsKey("lobby_start"))
                {
                    secondsUntilStart = lobbyGameModeForAutostart.TimingProfile["lobby_start"] - 1;
                }
                DateTime endTime = DateTime.Now.Add(TimeSpan.FromSeconds(secondsUntilStart));
                GlobalServiceLocator.LobbyService.LobbyCountdownEndTime = endTime;
            }
        }
        else
        {
            GlobalServiceLocator.LobbyService.AutoStartLobby = false;
        }
    }

    /// <summary>
    /// Logs the rejected mode number, then follows the same path as a return-home event, including
    /// leaving any party.
    /// </summary>
    private void HandleServerOnInvalidGameMode(int gameMode)
    {
        Debug.LogFormat("Invalid game format: {0}", gameMode);
        HandleServerOnReturnToHome();
    }

    /// <summary>
    /// Stores the pick-names deadline as now plus the active mode's pick_names seconds, so 15 gives
    /// now plus 15 s, before any scene change. PreGame is then shown and Game is loaded additively
    /// on top of it.
    /// </summary>
    private void HandleServerOnGameStarted(int gameMode)
    {
        int secondsPickNames = GlobalServiceLocator.GameService.ActiveGameState.GameMode.TimingProfile["pick_names"];
        DateTime endTimePickNames = DateTime.Now.Add(TimeSpan.FromSeconds(secondsPickNames));
        GlobalServiceLocator.GameService.PickNamesEndTime = endTimePickNames;

        GlobalServiceLocator.ApplicationService.ShowScene(Scene.PreGame, true);
        GlobalServiceLocator.ApplicationService.ShowSceneAdditive(Scene.Game);
    }

    private void HandleServerOnGameClosed()
    {
        GlobalServiceLocator.ApplicationService.ShowScene(Scene.EndGame);
    }

    /// <summary>
    /// When both the application's auto bug report switch and the user's BugReportingEnabled
    /// setting are on, an UnexpectedError becomes a bug report instead of a return to Login. Every
    /// other reason, or reporting being off, ends at the login notice.
    /// </summary>
    private void HandleServerOnDisconnected(DisconnectReason reason, string description, string trace)
    {
        // Are we capturing a bug or returning to the login screen?
        if (GlobalServiceLocator.ApplicationService.AutoBugReportEnabled && GlobalServiceLocator.UserService.Settings.BugReportingEnabled)
        {
            if (reason == DisconnectReason.UnexpectedError)
            {
                // A trace that mentions OnApplicationPause is treated as a plain disconnect, and
                // no report is filed.
                if (trace.Contains("OnApplicationPause"))
                {
                    ReturnToLoginWithDisconnectNotice(reason, description);
                    return;
                }

                // The report carries the username, a summary such as "[Auto] User Disconnected -
                // name", and the description and trace. The method then returns without changing
                // scene.
                Bug report = new Bug();
                report.Reason = reason;
                report.Username = GlobalServiceLocator.UserService.UserInfo.Username;
                report.Summary = string.Format("[Auto] User Disconnected - {0}", report.Username);
                report.Description = description;
                report.StackTrace = trace;
                BugReportingScript.CreateUserReport(report);
                return;
            }

            ReturnToLoginWithDisconnectNotice(reason, description);
        }
        else
        {
            ReturnToLoginWithDisconnectNotice(reason, description);
        }
    }

    /// <summary>
    /// Uses the localized GUI_DISCONNECTED_3 text when LocalizationService exists, otherwise an
    /// empty description. It is reported as NetworkError, which selects the GUI_DISCONNECTED key.
    /// </summary>
    private void HandleOnClientConnectionLost()
    {
        string description = string.Empty;
        if (GlobalServiceLocator.LocalizationService != null)
        {
            description = GlobalServiceLocator.LocalizationService.GetLocalizedString("GUI_DISCONNECTED_3");
        }

        ReturnToLoginWithDisconnectNotice(DisconnectReason.NetworkError, description);
    }

    /// <summary>
    /// Goes home only when the player is not in a party after the failed join. Otherwise the
    /// current scene stays.
    /// </summary>
    private void HandleOnPartyJoinFailed()
    {
        // is it safe to return to home?
        if (!GlobalServiceLocator.FriendService.InParty)
        {
            HandleServerOnReturnToHome();
        }
    }
    #endregion

    #region Utility
    /// <summary>
    /// The description and localization key are stored on ApplicationService before Login is shown.
    /// UnexpectedError picks GUI_UNEXPECTED_ERROR; every other reason picks GUI_DISCONNECTED.
    /// </summary>
    private void ReturnToLoginWithDisconnectNotice(DisconnectReason reason, string description)
    {
        GlobalServiceLocator.ApplicationService.LoginMessageDescription = description;
        GlobalServiceLocator.ApplicationService.LoginMessagel10nKey = reason == DisconnectReason.UnexpectedError ? "GUI_UNEXPECTED_ERROR" : "GUI_DISCONNECTED";
        GlobalServiceLocator.ApplicationService.ShowScene(Scene.Login, false);
    }

    private void OnDestroy()
    {
        DestroyListeners();
        Debug.Log("NavigationController destroyed.");
    }

    /// <summary>
    /// Each removal is guarded by a null check on the locator instance and on the service, so it
    /// can run from OnDestroy while services are being torn down. Removing a handler that was never
    /// added is a no-op for C# events, so the first Initialize call is unaffected.
    /// </summary>
    private void DestroyListeners()
    {
        if (GlobalServiceLocator.Instance != null)
        {
            if (GlobalServiceLocator.ApplicationService != null)
            {
                GlobalServiceLocator.ApplicationService.OnReturnToHome -= HandleServerOnReturnToHome;
            }

            if (GlobalServiceLocator.LobbyService != null)
            {
                GlobalServiceLocator.LobbyService.OnLobbyCreated -= HandleServerOnLobbyCreated;
                GlobalServiceLocator.LobbyService.OnHostStartedGame -= HandleOnHostStartedGame;
            }

            if (GlobalServiceLocator.GameService != null)
            {
                GlobalServiceLocator.GameService.OnInvalidGameMode -= HandleServerOnInvalidGameMode;
                GlobalServiceLocator.GameService.OnGameStarted -= HandleServerOnGameStarted;
                GlobalServiceLocator.GameService.OnGameClosed -= HandleServerOnGameClosed;
            }

            if (NetworkService != null)
            {
                NetworkService.OnDisconnected -= HandleServerOnDisconnected;
                NetworkService.OnClientConnectionLost -= HandleOnClientConnectionLost;
            }

            if (GlobalServiceLocator.FriendService != null)
            {
                GlobalServiceLocator.FriendService.OnPartyJoinFailed -= HandleOnPartyJoinFailed;
            }

            if (GlobalServiceLocator.UserService != null)
            {
                GlobalServiceLocator.UserService.OnLoginCompleted -= HandleServerOnLoginCompleted;
            }
        }
    }
    #endregion
}
