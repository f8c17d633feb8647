/*
 * Keeps the client's lobby state in step with the server. The constructor registers one handler
 * for each incoming message type. Each handler updates the current lobby or the ranked-queue
 * fields and then raises the matching event. Outgoing actions send messages, and AddRole and
 * RemoveRole also change the local role list straight away. SetGameRules must run before JoinGame,
 * AddRole or any lobby-creation or role message, because those index gameRules_. Most handlers
 * expect a lobby to exist between CreateLobby and ReturnToHome.
 */
using System;
using Server;
using UnityEngine;
using Client.Lobby;
using Client.Home;
using Client.Global;

public class LobbyService : ILobbyService
{
    protected INetworkService networkService_;
    /// <summary>
    /// Null until SetGameRules is called.
    /// </summary>
    protected GameRules gameRules_;
    /// <summary>
    /// The last duration the server sent. Nothing here counts it down, and callers may overwrite it
    /// through RankedQueueTimeRemaining.
    /// </summary>
    private float cooldownTimeRemaining_;
    /// <summary>
    /// Becomes true on StartRankedQueue and false on LeaveRankedQueue or on joining a lobby.
    /// </summary>
    private bool isInRankedQueue_;

    public LobbyService(INetworkService networkService)
    {
        networkService_ = networkService;

        // Registration happens only here, so a service created before the network service is ready
        // still receives callbacks through it later.
        networkService_.RegisterCallback(MessageType.StartRankedQueue, OnServerStartRankedQueue);
        networkService_.RegisterCallback(MessageType.LeaveRankedQueue, OnServerLeaveRankedQueue);
        networkService_.RegisterCallback(MessageType.AcceptRankedPopup, OnServerAcceptRankedPopup);
        networkService_.RegisterCallback(MessageType.RankedTimeoutDuration, OnServerRankedTimeoutDuration);

        networkService_.RegisterCallback(MessageType.CreateLobby, OnServerCreateLobby);
        networkService_.RegisterCallback(MessageType.UserJoinedGame, OnServerUserJoinedGame);
        networkService_.RegisterCallback(MessageType.UserLeftGame, OnServerUserLeftGame);
        networkService_.RegisterCallback(MessageType.HostClickedPossibleRoles, OnServerHostClickedPossibleRoles);
        networkService_.RegisterCallback(MessageType.ReturnToHome, OnServerReturnToHome);
        networkService_.RegisterCallback(MessageType.HostClickedStart, OnServerHostClickedStart);
        networkService_.RegisterCallback(MessageType.CancelStart, OnServerCancelStart);
        networkService_.RegisterCallback(MessageType.ChatBoxMessage, OnServerChatBoxMessage);
        networkService_.RegisterCallback(MessageType.SetHost, OnServerSetHost);
        networkService_.RegisterCallback(MessageType.NoLongerHost, OnServerNoLongerHost);
        networkService_.RegisterCallback(MessageType.AssignNewHost, OnServerAssignNewHost);
        networkService_.RegisterCallback(MessageType.HostClickedAdd, OnServerHostClickedAdd);
        networkService_.RegisterCallback(MessageType.HostClickedRemove, OnServerHostClickedRemove);
        networkService_.RegisterCallback(MessageType.VotedRepickHost, OnServerVotedRepickHost);
        networkService_.RegisterCallback(MessageType.HowManyPlayersAndGames, OnServerHowManyPlayersAndGames);
    }

    public override void SetGameRules(GameRules gameRules)
    {
        gameRules_ = gameRules;
    }

    public override void JoinGame(int gameModeId)
    {
        // Ranked modes ask to be queued rather than joining directly. The GameModes lookup throws
        // if the id is absent.
        if (gameRules_.GameModes[gameModeId].LobbyType == LobbyType.Ranked)
        {
            networkService_.SendMessage(new RequestRankedGameMessage(gameModeId));
        }
        else
        {
            networkService_.SendMessage(new JoinGameMessage(gameModeId));
        }
    }

    public override void StartGame()
    {
        networkService_.SendMessage(new StartGameMessage());
    }

    public override void AddRole(int roleId)
    {
        networkService_.SendMessage(new AddRoleMessage(roleId));
        // The local role list and event change immediately, without waiting for a server reply.
        this.currentLobby_.CustomRoles.Add(gameRules_.Roles[roleId]);
        RaiseOnRoleAdded(gameRules_.Roles[roleId]);
    }

    public override void RemoveRole(int index)
    {
        networkService_.SendMessage(new RemoveRoleMessage(index));
        // Index is a position in CustomRoles, and RemoveAt throws if it is out of range. Unlike
        // AddRole, no event is raised here.
        this.currentLobby_.CustomRoles.RemoveAt(index);
    }

    public override void RequestRepick()
    {
        networkService_.SendMessage(new RepickMessage());
    }

    public override void LeaveLobby()
    {
        networkService_.SendMessage(new ReturnHomeMessage());
    }

    public override void SendChatMessage(string text)
    {
        networkService_.SendMessage(new Client.Global.ChatMessage(text));
    }

    public override void AcceptRankedQueue()
    {
        networkService_.SendMessage(new RankedQueueAcceptMessage());
    }

    public override void LeaveRankedQueue()
    {
        networkService_.SendMessage(new RankedQueueLeaveMessage());
    }

    protected void OnServerStartRankedQueue(BaseMessage msg)
    {
        // Direct casts throw InvalidCastException if a message type arrives with a class other
        // than the one expected.
        StartRankedQueueMessage message = (StartRankedQueueMessage)msg;

        isInRankedQueue_ = true;
        RaiseOnStartRankedQueue(message.IsRequeue, message.SecondsUntilQueue);
    }

    protected void OnServerLeaveRankedQueue(BaseMessage msg)
    {
        isInRankedQueue_ = false;
        RaiseOnLeaveRankedQueue();
    }

    protected void OnServerAcceptRankedPopup(BaseMessage msg)
    {
        RaiseOnAcceptRankedPopup();
    }

    protected void OnServerRankedTimeoutDuration(BaseMessage msg)
    {
        RankedTimeoutDurationMessage message = (RankedTimeoutDurationMessage)msg;
        // Stored so that RankedQueueTimeRemaining reports it.
        cooldownTimeRemaining_ = message.Duration;
        RaiseOnRankedTimeoutDuration(message.Duration);
    }

    protected void OnServerUserJoinedGame(BaseMessage msg)
    {
        UserJoinedGameMessage message = (UserJoinedGameMessage)msg;
        LobbyUser user = new LobbyUser();
        user.LobbyIconId = message.LobbyIconId;
        user.Position = message.LobbyPosition;
        user.Username = message.Username;
        user.IsHost = message.IsHost;

        // Users are appended in arrival order, and Position comes from the server.
        CurrentLobby.Users.Add(user);

        // IsMe marks the local player, which the event's second argument reports inverted.
        if (message.IsMe)
        {
            CurrentLobby.Me = user;
        }

        // Entering a lobby ends ranked-queue state.
        isInRankedQueue_ = false;

        RaiseOnUserJoinedLobby(user, !message.IsMe);
    }

    protected void OnServerCreateLobby(BaseMessage msg)
    {
        CreateLobbyMessage message = msg as CreateLobbyMessage;
        // An unknown mode only logs, leaving any previous lobby untouched.
        if(gameRules_.GameModes.ContainsKey(message.GameModeId))
        {
            // Any previous lobby object is replaced outright.
            currentLobby_ = new Lobby()
            {
                GameMode = gameRules_.GameModes[message.GameModeId],
                IAmHost = message.IsHost,
            };

            RaiseOnLobbyCreated(message.IsHost, CurrentLobby.GameMode);
        }
        else
        {
            Debug.LogWarningFormat("Unrecognized Game Mode: {0}", message.GameModeId);
        }
    }

    protected void OnServerUserLeftGame(BaseMessage msg)
    {
        UserLeftGameMessage message = (UserLeftGameMessage)msg;

        // Nothing changes unless the server flags the user for removal, and out-of-range positions
        // are ignored.
        if (message != null && message.ShouldRemoveFromLobby)
        {
            if (CurrentLobby != null)
            {
                if (CurrentLobby.Users != null)
                {
                    if (CurrentLobby.Users.Count > message.Position)
                    {
                        var poppedUser = CurrentLobby.Users[message.Position];
                        CurrentLobby.Users.RemoveAt(message.Position);
                        // Positions are renumbered to match list indexes; if users 0, 1 and 2
                        // exist and 1 leaves, the former 2 becomes 1. AssignNewHost relies on this
                        // when it uses a position as an index.
                        for (int i = 0; i < CurrentLobby.Users.Count; ++i)
                        {
                            CurrentLobby.Users[i].Position = i;
                        }

                        RaiseOnUserLeftLobby(poppedUser);
                    }
                }
            }
        }
    }

    protected void OnServerReturnToHome(BaseMessage msg)
    {
        // After this, handlers that touch the lobby need a new CreateLobby first.
        this.currentLobby_ = null;
    }

    protected void OnServerHostClickedPossibleRoles(BaseMessage msg)
    {
        HostClickedPossibleRolesMessage message = (HostClickedPossibleRolesMessage)msg;
        int selected = message.selected;

        RaiseOnHostClickedPossibleRoles(selected);
    }

    protected void OnServerHostClickedStart(BaseMessage msg)
    {
        RaiseOnHostStartedGame();
    }

    protected void OnServerCancelStart(BaseMessage msg)
    {
        RaiseOnStartCancelled();
    }

    protected void OnServerChatBoxMessage(BaseMessage msg)
    {
        ChatBoxMessage message = (ChatBoxMessage)msg;
        RaiseOnChatMessage(message.Position, message.Text);
    }

    protected void OnServerSetHost(BaseMessage msg)
    {
        // Only the local host flag changes; no user's IsHost is updated here.
        currentLobby_.IAmHost = true;
        RaiseOnPromotedToHost();
    }

    void OnServerNoLongerHost(BaseMessage msg)
    {
        RaiseOnNoLongerHost();
    }

    protected void OnServerAssignNewHost(BaseMessage msg)
    {
        AssignNewHostMessage message = (AssignNewHostMessage)msg;
        foreach (LobbyUser user in currentLobby_.Users)
        {
            // With unique positions, exactly one user ends up flagged as host.
            user.IsHost = (user.Position == message.NewHostPosition);
        }

        // Uses the position directly as a list index, which holds because positions are renumbered
        // on leave.
        RaiseOnHostChanged(currentLobby_.Users[message.NewHostPosition]);
    }

    protected void OnServerVotedRepickHost(BaseMessage msg)
    {
        VotedRepickHostMessage message = (VotedRepickHostMessage)msg;
        RaiseOnVotedRepickHost(message.VotesNeeded);
    }

    protected void OnServerHostClickedAdd(BaseMessage msg)
    {
        HostClickedAddMessage message = (HostClickedAddMessage)msg;
        // RoleId indexes gameRules_.Roles, so the rules must contain that role.
        this.currentLobby_.CustomRoles.Add(gameRules_.Roles[message.RoleId]);
        RaiseOnRoleAdded(gameRules_.Roles[message.RoleId]);
    }

    protected void OnServerHostClickedRemove(BaseMessage msg)
    {
        HostClickedRemoveMessage message = (HostClickedRemoveMessage)msg;
        // Index is the position within CustomRoles that the host removed.
        this.currentLobby_.CustomRoles.RemoveAt(message.Index);
        RaiseOnRoleRemoved(message.Index);
    }


    protected void OnServerHowManyPlayersAndGames(BaseMessage msg)
    {
        HowManyPlayersAndGamesMessage message = (HowManyPlayersAndGamesMessage)msg;

        // The counts are stored on the lobby, so a lobby must exist when this message arrives.
        currentLobby_.PlayerCount = message.PlayerCount;
        currentLobby_.GameCount = message.GameCount;

        RaiseOnHowManyPlayersAndGames(message.PlayerCount, message.GameCount);

    }

    /// <summary>
    /// Exposes the raw stored duration; setting it changes only the local value.
    /// </summary>
    public override float RankedQueueTimeRemaining
    {
        get
        {
            return cooldownTimeRemaining_;
        }
        set
        {
            cooldownTimeRemaining_ = value;
        }
    }

    public override bool IsInRankedQueue
    {
        get
        {
            return isInRankedQueue_;
        }
        set
        {
            this.isInRankedQueue_ = value;
        }
    }
}
