using System;
using System.Collections;
using UnityEngine;
using static GameRules;
using static GlobalServiceLocator;

public class NavigationController : MonoBehaviour
{
    public GameObject ErrorReportedPanelPrefab;
    public UserReportingScript BugReportingScript;

    GameMode lobbyGameModeForAutostart;

    // Start is called before the first frame update
    private void Start()
    {
    }

    public IEnumerator Initialize()
    {
        yield return new WaitForServiceInitialization();
        DestroyListeners();

        Debug.Log("Initializing NavigationController listeners.");
        UserService.OnLoginCompleted += HandleServerOnLoginCompleted;
        ApplicationService.OnReturnToHome += HandleServerOnReturnToHome;
        LobbyService.OnLobbyCreated += HandleServerOnLobbyCreated;
        LobbyService.OnHostStartedGame += HandleOnHostStartedGame;
        GameService.OnInvalidGameMode += HandleServerOnInvalidGameMode;
        GameService.OnGameStarted += HandleServerOnGameStarted;
        GameService.OnGameClosed += HandleServerOnGameClosed;
        NetworkService.OnDisconnected += HandleServerOnDisconnected;
        NetworkService.OnClientConnectionLost += HandleOnClientConnectionLost;
        FriendService.OnPartyJoinFailed += HandleOnPartyJoinFailed;

        ApplicationService.ShowScene(Scene.Login);
    }

    #region Handle Server Events
    private void HandleServerOnLoginCompleted()
    {
        Debug.Log("Login Completed");
        ApplicationService.ShowScene(Scene.Home);
    }

    private void HandleServerOnReturnToHome()
    {
        Debug.Log("Returning to Home");

        // if we are in a party we need to leave
        if (FriendService.InParty)
        {
            FriendService.ResetParty();
        }

        ApplicationService.ShowScene(Scene.Home);
    }

    private void HandleServerOnLobbyCreated(bool isHost, GameMode mode)
    {
        Debug.LogFormat("Creating lobby: {0} | Is host: {1}", mode.Name, isHost);

        lobbyGameModeForAutostart = mode;
        ApplicationService.ShowScene(Scene.Lobby);
    }

    private void HandleOnHostStartedGame()
    {
        if (ApplicationService != null && LobbyService != null)
        {
            Scene currentScene = ApplicationService.CurrentScene;
            if (currentScene != Scene.Lobby && currentScene != Scene.BigLobby)
            {
                LobbyService.AutoStartLobby = true;
                int secondsUntilStart = 20;
                if (lobbyGameModeForAutostart != null && lobbyGameModeForAutostart.TimingProfile != null && lobbyGameModeForAutostart.TimingProfile.ContainsKey("lobby_start"))
                {
                    secondsUntilStart = lobbyGameModeForAutostart.TimingProfile["lobby_start"] - 1;
                }
                DateTime endTime = DateTime.Now.Add(TimeSpan.FromSeconds(secondsUntilStart));
                LobbyService.LobbyCountdownEndTime = endTime;
            }
        }
        else
        {
            LobbyService.AutoStartLobby = false;
        }
    }

    private void HandleServerOnInvalidGameMode(int gameMode)
    {
        Debug.LogFormat("Invalid game format: {0}", gameMode);
        HandleServerOnReturnToHome();
    }

    private void HandleServerOnGameStarted(int gameMode)
    {
        int secondsPickNames = GameService.ActiveGameState.GameMode.TimingProfile["pick_names"];
        DateTime endTimePickNames = DateTime.Now.Add(TimeSpan.FromSeconds(secondsPickNames));
        GameService.PickNamesEndTime = endTimePickNames;

        ApplicationService.ShowScene(Scene.PreGame, true);
        ApplicationService.ShowSceneAdditive(Scene.Game);
    }

    private void HandleServerOnGameClosed()
    {
        ApplicationService.ShowScene(Scene.EndGame);
    }

    private void HandleServerOnDisconnected(DisconnectReason reason, string description, string trace)
    {
        // Are we capturing a bug or returning to the login screen?
        if (ApplicationService.AutoBugReportEnabled && UserService.Settings.BugReportingEnabled)
        {
            if (reason == DisconnectReason.UnexpectedError)
            {
                if (trace.Contains("OnApplicationPause"))
                {
                    ReturnToLoginWithDisconnectNotice(reason, description);
                    return;
                }

                Bug report = new Bug();
                report.Reason = reason;
                report.Username = UserService.UserInfo.Username;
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

    private void HandleOnClientConnectionLost()
    {
        string description = string.Empty;
        if (LocalizationService != null)
        {
            description = LocalizationService.GetLocalizedString("GUI_DISCONNECTED_3");
        }

        ReturnToLoginWithDisconnectNotice(DisconnectReason.NetworkError, description);
    }

    private void HandleOnPartyJoinFailed()
    {
        // is it safe to return to home?
        if (!FriendService.InParty)
        {
            HandleServerOnReturnToHome();
        }
    }
    #endregion

    #region Utility
    private void ReturnToLoginWithDisconnectNotice(DisconnectReason reason, string description)
    {
        ApplicationService.LoginMessageDescription = description;
        ApplicationService.LoginMessagel10nKey = reason == DisconnectReason.UnexpectedError ? "GUI_UNEXPECTED_ERROR" : "GUI_DISCONNECTED";
        ApplicationService.ShowScene(Scene.Login, false);
    }

    private void OnDestroy()
    {
        DestroyListeners();
        Debug.Log("NavigationController destroyed.");
    }

    private void DestroyListeners()
    {
        if (GlobalServiceLocator.Instance != null)
        {
            if (ApplicationService != null)
            {
                ApplicationService.OnReturnToHome -= HandleServerOnReturnToHome;
            }

            if (LobbyService != null)
            {
                LobbyService.OnLobbyCreated -= HandleServerOnLobbyCreated;
                LobbyService.OnHostStartedGame -= HandleOnHostStartedGame;
            }

            if (GameService != null)
            {
                GameService.OnInvalidGameMode -= HandleServerOnInvalidGameMode;
                GameService.OnGameStarted -= HandleServerOnGameStarted;
                GameService.OnGameClosed -= HandleServerOnGameClosed;
            }

            if (NetworkService != null)
            {
                NetworkService.OnDisconnected -= HandleServerOnDisconnected;
                NetworkService.OnClientConnectionLost -= HandleOnClientConnectionLost;
            }

            if (FriendService != null)
            {
                FriendService.OnPartyJoinFailed -= HandleOnPartyJoinFailed;
            }

            if (UserService != null)
            {
                UserService.OnLoginCompleted -= HandleServerOnLoginCompleted;
            }
        }
    }
    #endregion
}
