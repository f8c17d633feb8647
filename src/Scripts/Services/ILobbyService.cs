/*
 * Base class for the lobby service. It declares the events that announce lobby, ranked-queue,
 * host, chat and custom-role changes, with one Raise method per event that invokes it. Subclasses
 * implement abstract commands such as JoinGame, StartGame and AddRole, and the class holds the
 * CurrentLobby state object. Every event starts with an empty delegate, so raising it with no
 * subscribers does nothing instead of throwing. Most Raise methods are protected, so only
 * subclasses can announce those changes; the game-start, lobby-membership and host-click raisers
 * are public.
 */
using System;

public abstract class ILobbyService
{
    public event Action<int, int> OnStartRankedQueue = delegate { };
    public event Action OnLeaveRankedQueue = delegate { };
    public event Action OnAcceptRankedPopup = delegate { };
    public event Action<int> OnRankedTimeoutDuration = delegate { };

    // Notify UI services that the game started.
    public event Action OnGameStart = delegate { };

    // If this is a local user that just created / joined the lobby
    public event Action<bool, GameMode> OnLobbyCreated = delegate { };
    public event Action<LobbyUser, bool> OnUserJoinedLobby = delegate { };
    public event Action<LobbyUser> OnUserLeftLobby = delegate { };

    public event Action<int> OnHostClickedPossibleRoles = delegate { };
    public event Action OnHostStartedGame = delegate { };


    /// <summary>
    /// The members below that lack the event keyword are public Action fields, so outside code can
    /// invoke them directly. Assigning with = instead of += replaces every earlier subscriber, and
    /// assigning null makes the matching Raise throw.
    /// </summary>
    public Action OnStartCancelled = delegate { };
    public Action<int, string> OnChatMessage = delegate { };
    public Action<LobbyUser> OnHostChanged = delegate { };
    public Action<int> OnVotedRepickHost = delegate { };

    // Managament of custom roles for the host.
    public Action<Role> OnRoleAdded = delegate { };
    public Action<int> OnRoleRemoved = delegate { };

    public Action OnPromotedToHost = delegate { };
    public Action OnNoLongerHost = delegate { };

    public bool AutoStartLobby;
    public DateTime LobbyCountdownEndTime;
    public Action<int, int> OnHowManyPlayersAndGames = delegate { };

    /// <summary>
    /// Starts as an empty Lobby; CurrentLobby hands out this same instance, so changes a subclass
    /// makes to it are seen by every holder of the reference.
    /// </summary>
    protected Lobby currentLobby_ = new Lobby();
    public Lobby CurrentLobby
    {
        get
        {
            return currentLobby_;
        }
    }

    /// <summary>
    /// Handlers run synchronously in subscription order; an exception from one skips the rest and
    /// propagates out of this call.
    /// </summary>
    protected void RaiseOnStartRankedQueue(int isRequeue, int secondsUntilQueue)
    {
        OnStartRankedQueue(isRequeue, secondsUntilQueue);
    }

    protected void RaiseOnLeaveRankedQueue()
    {
        OnLeaveRankedQueue();
    }

    protected void RaiseOnAcceptRankedPopup()
    {
        OnAcceptRankedPopup();
    }

    protected void RaiseOnRankedTimeoutDuration(int duration)
    {
        OnRankedTimeoutDuration(duration);
    }

    public void RaiseOnGameStarted()
    {
        OnGameStart();
    }

    public void RaiseOnLobbyCreated(bool isHost, GameMode mode)
    {
        OnLobbyCreated(isHost, mode);
    }

    public void RaiseOnUserJoinedLobby(LobbyUser user, bool shouldShowJoinMessage)
    {
        OnUserJoinedLobby(user, shouldShowJoinMessage);
    }

    public void RaiseOnUserLeftLobby(LobbyUser user)
    {
        OnUserLeftLobby(user);
    }

    public void RaiseOnHostClickedPossibleRoles(int roleId) {
        OnHostClickedPossibleRoles(roleId);
    }

    public void RaiseOnHostStartedGame() {
        OnHostStartedGame();
    }

    protected void RaiseOnStartCancelled()
    {
        OnStartCancelled();
    }

    protected void RaiseOnChatMessage(int position, string text)
    {
        OnChatMessage(position, text);
    }

    protected void RaiseOnHostChanged(LobbyUser newHost)
    {
        OnHostChanged(newHost);
    }

    protected void RaiseOnVotedRepickHost(int votesNeeded)
    {
        OnVotedRepickHost(votesNeeded);
    }

    protected void RaiseOnRoleAdded(Role role)
    {
        OnRoleAdded(role);
    }

    protected void RaiseOnRoleRemoved(int index)
    {
        OnRoleRemoved(index);
    }

    protected void RaiseOnPromotedToHost()
    {
        OnPromotedToHost();
    }

    protected void RaiseOnNoLongerHost()
    {
        OnNoLongerHost();
    }

    protected void RaiseOnHowManyPlayersAndGames(int playerCount, int gameCount)
    {
        OnHowManyPlayersAndGames(playerCount, gameCount);
    }

    /// <summary>
    /// Subclasses implement these commands; the base class never calls them and does not tie them
    /// to any event.
    /// </summary>
    public abstract void SetGameRules(GameRules gameRules);
    public abstract void JoinGame(int gameModeId);
    public abstract void LeaveLobby();
    public abstract void StartGame();
    public abstract void AddRole(int roleId);
    public abstract void RemoveRole(int index);
    public abstract void RequestRepick();
    public abstract void SendChatMessage(string text);
    public abstract void AcceptRankedQueue();
    public abstract void LeaveRankedQueue();

    /// <summary>
    /// Abstract with setters, so the backing storage and any checks on assigned values belong to
    /// the subclass.
    /// </summary>
    public abstract float RankedQueueTimeRemaining { get; set; }
    public abstract bool IsInRankedQueue { get; set; }
}
