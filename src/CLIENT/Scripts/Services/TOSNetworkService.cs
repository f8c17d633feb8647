/*
 * Connects a socket transport to the game's message handlers. Each incoming packet is keyed by its
 * first byte and looked up in a table of server message classes. That class is then built by
 * reflection from the raw bytes and handed first to a handler for its type, then to a catch-all
 * handler. Outgoing client messages are serialized, logged at one of two levels of detail, and
 * passed to the socket service. The constructor creates the socket, copies host and port, seeds a
 * handler for every mapped type and forwards the socket's events, so every other member depends on
 * it having run. Connection checks combine Unity's reachability flag with a direct ping through
 * the socket.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using Server;
using UnityEngine.SceneManagement;
using TMPro;
using BMG;

/// <summary>
/// Derives from INetworkService, which is used as a base class here since its members are
/// overridden. Profile, host_, port_, OnMessage, OnAnyMessage and the Raise methods used below come
/// from that base.
/// </summary>
public class TOSNetworkService : INetworkService
{
    /// <summary>
    /// Created once in the constructor. Every connect, send, poll and ping goes through it, and its
    /// OnMessageReceived event is the only path by which incoming data reaches ProcessMessages.
    /// </summary>
    private ISocketService SocketService;
    /// <summary>
    /// Carries all traffic logging. The two exceptions are TestSocketConnection's caught exception
    /// and GetReceivedMessages' warning, which go straight to Unity's Debug instead.
    /// </summary>
    private IServiceLogger logger_;
    /// <summary>
    /// Gets an entry only when Profile.NetworkDebugMessages is on at the moment a message is
    /// parsed. Nothing in this class removes entries, so it keeps growing for as long as the
    /// service lives.
    /// </summary>
    List<Server.BaseMessage> receivedMessages_ = new List<Server.BaseMessage>();

    //Maps between server message type and server message type class.
    private Dictionary<MessageType, Type> serverMessages = new Dictionary<MessageType, Type>
    {
        // Lobby messages
        { MessageType.LoadHomePage, typeof(LoadHomePageMessage) },
        { MessageType.CreateLobby, typeof(CreateLobbyMessage) },
        { MessageType.SetHost, typeof(SetHostMessage) },
        { MessageType.UserJoinedGame, typeof(UserJoinedGameMessage) },
        { MessageType.UserLeftGame, typeof(UserLeftGameMessage) },
        { MessageType.ChatBoxMessage, typeof(ChatBoxMessage) },
        { MessageType.HostClickedCatalog, typeof(HostClickedCatalogMessage) },
        { MessageType.HostClickedPossibleRoles, typeof(HostClickedPossibleRolesMessage) },
        { MessageType.HostClickedAdd, typeof(HostClickedAddMessage) },
        { MessageType.HostClickedRemove, typeof(HostClickedRemoveMessage) },
        { MessageType.HostClickedStart, typeof(HostClickedStartMessage) },
        { MessageType.CancelStart, typeof(CancelStartMessage) },
        { MessageType.AssignNewHost, typeof(AssignNewHostMessage) },
        { MessageType.VotedRepickHost, typeof(VotedRepickHostMessage) },
        { MessageType.NoLongerHost, typeof(NoLongerHostMessage) },
        { MessageType.DoNotSpam, typeof(DoNotSpamMessage) },
        { MessageType.HowManyPlayersAndGames, typeof(HowManyPlayersAndGamesMessage) },
        { MessageType.SystemMessage, typeof(SystemMessage) },
        { MessageType.StringTableMessage, typeof(StringTableMessage) },
        { MessageType.FriendList, typeof(FriendListMessage) },
        { MessageType.FriendRequestNotification, typeof(FriendRequestNotificationMessage) },
        { MessageType.AddFriendRequest, typeof(AddFriendRequestMessage) },
        { MessageType.ConfirmFriendRequest, typeof(ConfirmFriendRequestMessage) },
        { MessageType.RemoveFriend, typeof(RemoveFriendMessage) },
        { MessageType.DeclinedFriendRequest, typeof(DeclinedFriendRequestMessage) },
        { MessageType.FriendUpdate, typeof(FriendUpdateMessage) },
        { MessageType.FriendMessage, typeof(FriendMessage) },
        { MessageType.UserInformation, typeof(UserInformationMessage) },
        { MessageType.CreatePartyLobby, typeof(CreatePartyLobbyMessage) },
        { MessageType.PartyInviteFailed, typeof(PartyInviteFailedMessage) },
        { MessageType.PartyInviteNotification, typeof(PartyInviteNotificationMessage) },
        { MessageType.AcceptedPartyInvite, typeof(AcceptedPartyInviteMessage) },
        { MessageType.PendingPartyInviteStatus, typeof(PendingPartyInviteStatusMessage) },
        { MessageType.LeaveParty, typeof(LeavePartyMessage) },
        { MessageType.PartyChatMessage, typeof(PartyChatMessage) },
        { MessageType.PartyMemberLeft, typeof(PartyMemberLeftMessage) },
        { MessageType.SettingsInformation, typeof(SettingsInformationMessage) },
        { MessageType.AddFriend, typeof(AddFriendMessage) },
        { MessageType.ReturnToHome, typeof(ReturnToHomeMessage) },
        { MessageType.PurchasedCharacters, typeof(PurchasedCharactersMessage) },
        { MessageType.PurchasedHouses, typeof(PurchasedHousesMessage) },
        { MessageType.PurchasedBackgrounds, typeof(PurchasedBackgroundsMessage) },
        { MessageType.SelectionSettings, typeof(SelectionSettingsMessage) },
        { MessageType.RedeemMessage, typeof(RedeemMessage) },
        { MessageType.UpdateTownPoints, typeof(UpdateTownPointsMessage) },
        { MessageType.PurchasedPacks, typeof(PurchasedPacksMessage) },
        { MessageType.PurchasedPets, typeof(PurchasedPetsMessage) },
        { MessageType.LastBonusWinTime, typeof(LastBonusWinTimeMessage) },
        { MessageType.EarnedAchievements, typeof(EarnedAchievementsMessage) },
        { MessageType.PurchasedLobbyIcons, typeof(PurchasedLobbyIconsMessage) },
        { MessageType.PurchasedDeathAnimations, typeof(PurchasedDeathAnimationsMessage) },
        { MessageType.PurchasedScrolls, typeof(PurchasedScrollsMessage) },
        { MessageType.NewPartyHostNotification, typeof(NewPartyHostNotificationMessage) },
        { MessageType.YouArePartyHost, typeof(YouArePartyHostMessage) },
        { MessageType.PartyMemberKicked, typeof(PartyMemberKickedMessage) },
        { MessageType.KickedMeFromParty, typeof(KickedFromPartyMessage) },
        { MessageType.PartyInvitePowerNotification, typeof(PartyInvitePowerNotificationMessage) },
        { MessageType.YouHavePartyInvitePower, typeof(YouHavePartyInvitePowerMessage) },
        { MessageType.LinkingFailure, typeof(LinkingFailureMessage) },
        { MessageType.FriendsNewUsername, typeof(FriendsNewUsernameMessage) },
        { MessageType.EnableShopButtons, typeof(EnableShopButtonsMessage) },
        { MessageType.SteamPopup, typeof(SteamPopupMessage) },
        { MessageType.SteamLoginAccountNotLinked, typeof(SteamLoginAccountNotLinkedMessage) },
        { MessageType.StartRankedQueue, typeof(StartRankedQueueMessage) },
        { MessageType.LeaveRankedQueue, typeof(LeaveRankedQueueMessage) },
        { MessageType.AcceptRankedPopup, typeof(AcceptRankedPopupMessage) },
        { MessageType.UserStatistics, typeof(UserStatisticsMessage) },
        { MessageType.RankedTimeoutDuration, typeof(RankedTimeoutDurationMessage) },
        { MessageType.SuccessfulAccountCreationOrLinking, typeof(SuccessfulAccountCreationOrLinkingMessage) },
        { MessageType.ModeratorMessage, typeof(ModeratorMessage) },
        { MessageType.ReferAFriendUpdate, typeof(ReferAFriendUpdateMessage) },
        { MessageType.PlayerStatistics, typeof(PlayerStatisticsMessage) },
        { MessageType.ScrollConsumed, typeof(ScrollConsumedMessage) },

        // Event messages
        { MessageType.UserRejoinedLobbyTooQuickly, typeof(UserJoinTooFastMessage) },
        { MessageType.PresentPromotion, typeof(PresentPromotionMessage)},
        { MessageType.MobilePlayAdMessage, typeof(MobilePlayAdMessage) },
        { MessageType.TutorialStatus,  typeof(TutorialStatusMessage) },
        { MessageType.PurchasedTaunts,  typeof(PurchasedTauntsMessage) },
        { MessageType.CurrencyMultiplier, typeof(CurrencyMultiplierMessage) },

        // GAME MESSAGES BEGIN HERE
        { MessageType.PickNames, typeof(PickNamesMessage)},
        { MessageType.NamesAndPositions, typeof(NamesAndPositionsMessage) },
        { MessageType.RoleAndPosition, typeof(RoleAndPositionMessage) },
        { MessageType.StartNight, typeof(StartNightMessage) },
        { MessageType.StartDay, typeof(StartDayMessage) },
        { MessageType.WhoDiedAndHow, typeof(WhoDiedAndHowMessage) },
        { MessageType.StartDiscussion, typeof(StartDiscussionMessage) },
        { MessageType.StartVoting, typeof(StartVotingMessage) },
        { MessageType.StartDefenseTransition, typeof(StartDefenseTransitionMessage) },
        { MessageType.StartJudgement, typeof(StartJudgementMessage) },
        { MessageType.TrialGuilty, typeof(TrialGuiltyMessage) },
        { MessageType.TrialNotGuilty, typeof(TrialNotGuiltyMessage) },
        { MessageType.LookoutNightAbilityMessage, typeof(LookoutNightAbilityMessage) },
        { MessageType.UserVoted, typeof(UserVotedMessage) },
        { MessageType.UserCanceledVote, typeof(UserCanceledVoteMessage) },
        { MessageType.UserChangedVote, typeof(UserChangedVoteMessage) },
        { MessageType.UserDied, typeof(UserDiedMessage) },
        { MessageType.Resurrection, typeof(ResurrectionMessage) },
        { MessageType.RoleList, typeof(RoleListMessage) },
        { MessageType.UserChosenName, typeof(UserChosenNameMessage) },
        { MessageType.OtherMafia, typeof(OtherMafiaMessage) },
        { MessageType.TellTownAmnesiacChangedRole, typeof(TellTownAmnesiacChangedRoleMessage) },
        { MessageType.AmnesiacChangedRole, typeof(AmnesiacChangedRoleMessage) },
        { MessageType.BroughtBackToLife, typeof(BroughtBackToLifeMessage) },
        { MessageType.StartFirstDay, typeof(StartFirstDayMessage) },
        { MessageType.BeingJailed, typeof(BeingJailedMessage) },
        { MessageType.JailedTarget, typeof(JailedTargetMessage) },
        { MessageType.JudgementVoted, typeof(JudgementVotedMessage) },
        { MessageType.ChangedJudgementVote, typeof(ChangedJudgementVoteMessage) },
        { MessageType.CanceledJudgementVote, typeof(CanceledJudgementVoteMessage) },
        { MessageType.TellJudgementVotes, typeof(TellJudgementVotesMessage) },
        { MessageType.ExecutionerCompletedGoal, typeof(ExecutionerCompletedGoalMessage) },
        { MessageType.JesterCompletedGoal, typeof(JesterCompletedGoalMessage) },
        { MessageType.MayorRevealed, typeof(MayorRevealedMessage) },
        { MessageType.MayorRevealedAndAlreadyVoted, typeof(MayorRevealedAndAlreadyVotedMessage) },
        { MessageType.MediumTalkingToUs, typeof(MediumTalkingToUsMessage) },
        { MessageType.MediumCommunicating, typeof(MediumCommunicatingMessage) },
        { MessageType.TellLastWill, typeof(TellLastWillMessage) },
        { MessageType.HowManyAbilitiesLeft, typeof(HowManyAbilitiesLeftMessage) },
        { MessageType.MafiaTargeting, typeof(MafiaTargetingMessage) },
        { MessageType.TellJanitorTargetsRole, typeof(TellJanitorTargetsRoleMessage) },
        { MessageType.TellJanitorTargetsWill, typeof(TellJanitorTargetsWillMessage) },
        { MessageType.SomeoneHasWon, typeof(SomeoneHasWonMessage) },
        { MessageType.MafiosoPromoted, typeof(MafiosoPromotedMessage) },
        { MessageType.MafiosoPromotedTellMafia, typeof(MafiosoPromotedTellMafiaMessage) },
        { MessageType.MafiaPromoted, typeof(MafiaPromotedMessage) },
        { MessageType.MafiaPromotedTellMafia, typeof(MafiaPromotedTellMafiaMessage) },
        { MessageType.ExecutionerConverted, typeof(ExecutionerConvertedMessage) },
        { MessageType.AmnesiacConvertedToMafiaOrWitch, typeof(AmnesiacConvertedToMafiaOrWitchMessage) },
        { MessageType.UserDisconnected, typeof(UserDisconnectedMessage)},
        { MessageType.MafiaWasJailed, typeof(MafiaWasJailedMessage)},
        { MessageType.InvalidName, typeof(InvalidNameMessage)},
        { MessageType.StartNightTransition, typeof(StartNightTransitionMessage) },
        { MessageType.StartDayTransition, typeof(StartDayTransitionMessage) },
        { MessageType.LynchUser, typeof(LynchUserMessage) },
        { MessageType.DeathNote, typeof(DeathNoteMessage) },
        { MessageType.HousesChosen, typeof(HousesChosenMessage) },
        { MessageType.FirstDayTransition, typeof(FirstDayTransitionMessage) },
        { MessageType.CharactersChosen, typeof(CharactersChosenMessage) },
        { MessageType.ResurrectionSetAlive, typeof(ResurrectionSetAliveMessage) },
        { MessageType.StartDefense, typeof(StartDefenseMessage)},
        { MessageType.UserLeftDuringSelection, typeof(UserLeftDuringSelectionMessage)},
        { MessageType.VigilanteKilledTown, typeof(VigilanteKilledTownMessage)},
        { MessageType.NotifyPrivateMessage, typeof(NotifyPrivateMessage)},
        { MessageType.PrivateMessage, typeof(PrivateMessage) },
        { MessageType.EarnedAchievement, typeof(EarnedAchievementsMessage) },
        { MessageType.ConnectionStatus, typeof(ConnectionStatusMessage)},
        { MessageType.SpyNightAbility, typeof(SpyNightAbilityMessage) },
        { MessageType.OneDayBeforeStalemate, typeof(OneDayBeforeStalemateMessage) },
        { MessageType.PetsChosen, typeof(PetsChosenMessage) },
        { MessageType.FacebookShareAchievement, typeof(FacebookShareAchievementMessage) },
        { MessageType.FacebookShareWin, typeof(FacebookShareWinMessage) },
        { MessageType.DeathAnimationsChosen, typeof(DeathAnimationsChosenMessage) },
        { MessageType.FullMoonNight, typeof(FullMoonNightMessage) },
        { MessageType.IdentifyMessage, typeof(IdentifyMessage) },
        { MessageType.AfterGameScreenData, typeof(AfterGameScreenDataMessage)},
        { MessageType.AfterGameScreenChat, typeof(AfterGameScreenChatMessage)},
        { MessageType.AfterGameScreenUserInfo, typeof(AfterGameScreenUserInfoMessage)},
        { MessageType.RoleLotsInfo, typeof(RoleLotsInfoMessage) },
        { MessageType.ExternalPurchase, typeof(PayPalSaleShowApprovalPageMessage) },
        { MessageType.VampirePromoted, typeof(VampirePromotedMessage) },
        { MessageType.OtherVampires, typeof(OtherVampiresMessage) },
        { MessageType.AddVampire, typeof(AddVampireMessage) },
        { MessageType.VampiresCanConvert, typeof(VampiresCanConvertMessage) },
        { MessageType.VampireDied, typeof(VampireDiedMessage) },
        { MessageType.VampireHunterPromoted, typeof(VampireHunterPromotedMessage) },
        { MessageType.VampireVisitedMessage, typeof(VampireVisitedMessage) },
        { MessageType.CheckUsernameResult, typeof(CheckUsernameResultMessage) },
        { MessageType.NameChangeResult, typeof(NameChangeResultMessage) },
        { MessageType.NameChangeRequired, typeof(NameChangeRequiredMessage) },
        { MessageType.PurchasedAccountItems, typeof(PurchasedAccountItemsMessage) },
        { MessageType.AccountItemConsumed, typeof(AccountItemConsumedMessage) },
        { MessageType.ProductPurchaseResult, typeof(ProductPurchaseResultMessage) },
        { MessageType.UpdateMeritPoints, typeof(UpdateMeritPointsMessage) },
        { MessageType.ActiveSpecialEvents, typeof(ActiveSpecialEventsMessage) },
        { MessageType.CauldronStatus, typeof(CauldronStatusMessage) },
        { MessageType.TauntResult, typeof(TauntResultMessage) },
        { MessageType.TauntActivated, typeof(TauntActivatedMessage) },
        { MessageType.TauntConsumed, typeof(TauntConsumedMessage) },
        { MessageType.TrackerNightAbility, typeof(TrackerNightAbilityMessage) },
        { MessageType.AmbusherNightAbility, typeof(AmbusherNightAbilityMessage) },
        { MessageType.GuardianAngelProtection, typeof(GuardianAngelProtectionMessage) },
        { MessageType.PirateDuel, typeof(PirateDuelMessage) },
        { MessageType.DuelTarget, typeof(DuelTargetMessage) },
        { MessageType.PotionMasterPotions, typeof(PotionMasterPotionsMessage) },
        { MessageType.HasNecronomicon, typeof(HasNecronomiconMessage) },
        { MessageType.OtherWitches, typeof(OtherWitchesMessage) },
        { MessageType.PsychicNightAbility, typeof(PsychicNightAbilityMessage) },
        { MessageType.TrapperNightAbility, typeof(TrapperNightAbilityMessage) },
        { MessageType.TrapperTrapReady, typeof(TrapperTrapReadyMessage) },
        { MessageType.PestilenceConversion, typeof(PestilenceConversionMessage) },
        { MessageType.JuggernautKills, typeof(JuggernautKillsMessage) },
        { MessageType.CovenGotNecronomicon, typeof(CovenGotNecronomiconMessage) },
        { MessageType.GuardianAngelPromoted, typeof(GuardianAngelPromotedMessage) },
        { MessageType.VIPPlayer, typeof(VIPPlayerMessage) },
        { MessageType.PirateDuelOutcome, typeof(PirateDuelOutcomeMessage) },
        { MessageType.HostSetPartyConfigs, typeof(HostSetPartyConfigsMessage) },
        { MessageType.ActiveGameModes, typeof(ActiveGameModesMessage) },
        { MessageType.AccountFlags, typeof(AccountFlagsMessage) },
        { MessageType.GhoulRotted, typeof(GhoulRottedMessage) },
        { MessageType.LoverTarget, typeof(LoverTargetMessage) },
        { MessageType.PlagueSpread, typeof(PlagueSpreadMessage) },
        { MessageType.RivalTarget, typeof(RivalTargetMessage) },
        { MessageType.RankedInfo, typeof(RankedInfoUpdateMessage) },
        { MessageType.JailorDeathNote, typeof(JailorDeathNoteMessage) },

        // Any Time
        { MessageType.Disconnected, typeof(DisconnectMessage) },

        // Sneaky
        { MessageType.SpyNightInfo, typeof(SpyNightInfoMessage) },

        // Login
        { MessageType.ServerFlags, typeof(ServerFlagsMessage) },
        { MessageType.RegistrationResult, typeof(RegistrationResultMessage) },
        { MessageType.LoginResult, typeof(LoginResultMessage) },
        { MessageType.CaptchaQuestion, typeof(CaptchaQuestion) },
        { MessageType.CaptchaResult, typeof(CaptchaResult) },
        { MessageType.ReferralCodes, typeof(ReferralCodesMessage) },
        { MessageType.ReferralFeedback, typeof(ReferralFeedbackMessage) },

        // Pop Ups
        { MessageType.TicketsOwned, typeof(TicketsOwnedMessage) },
        { MessageType.PopupTicketInfo, typeof(PopupTicketInfoMessage) },
        { MessageType.TicketConsumed, typeof(TicketConsumedMessage) },
    };

    /// <summary>
    /// Constructor for the network service
    /// </summary>
    /// <param name="profile"></param>
    /// <param name="logger"></param>
    public TOSNetworkService(SharedInfoProfile profile, IServiceLogger logger)
    {
        // Assigned first because the host, port and every later logging check read from the
        // profile.
        Profile = profile;
        logger_ = logger;

        // The socket service shares this service's logger, so its own log lines go to the same
        // destination as the traffic logs.
        SocketService = new TCPSocketService(logger);


        // Host and port are copied once. Connect therefore uses the values the profile held at
        // construction, not any later ones.
        port_ = profile.TCPPort;
        host_ = profile.Host;


        // Each mapped type gets an empty handler, so ProcessMessages can invoke
        // OnMessage[messageType] without a null check. The seeding also fixes which types count as
        // known. Two keys can share one class, for example EarnedAchievements and
        // EarnedAchievement both build EarnedAchievementsMessage, but each key still gets its own
        // handler entry.
        foreach (MessageType msgType in serverMessages.Keys)
        {
            // The empty lambda does nothing, so a type with no real subscriber is parsed and then
            // silently passed on to OnAnyMessage.
            OnMessage.Add(msgType, (a) => { });
        }

        // ProcessMessages is subscribed directly, so parsing and all handlers run inside the
        // socket service's raising of this event.
        SocketService.OnMessageReceived += ProcessMessages;
        // Connection success is forwarded through the base class's raise method, so listeners
        // subscribe to this service rather than to the socket.
        SocketService.OnConnected += () =>
        {
            RaiseOnConnected();
        };
        // The error string from a failed connect is passed through unchanged to this service's
        // listeners.
        SocketService.OnConnectionFailed += (string error) =>
        {
            RaiseOnConnectionFailed(error);
        };

        // Reason, description and trace are forwarded as-is, with no translation or logging here.
        SocketService.OnDisconnected += (reason, description, trace) =>
        {
            RaiseOnDisconnected(reason, description, trace);
        };
    }

    /// <summary>
    /// Overrides the Connect Function
    /// </summary>
    public override void Connect()
    {
        // Returns nothing. Success or failure reaches callers only through the connected and
        // connection-failed events wired in the constructor.
        SocketService.Connect(host_, port_);
    }

    /// <summary>
    /// Logs before handing off, so the log line appears even if the socket's disconnect throws.
    /// </summary>
    public override void Disconnect()
    {
        logger_.Log("Disconnecting...");
        SocketService.Disconnect();
    }

    /// <summary>
    /// Overrides the Poll function
    /// </summary>
    public override void Poll()
    {
        // Simply delegates to the socket service. This class does no extra work per poll.
        SocketService.Poll();
    }

    /// <summary>
    /// Overrides the Ping function
    /// </summary>
    public override void Ping()
    {
        // Goes through SendMessage, so it gets the normal purple send logging. The socket's
        // connection state is not checked here, unlike VerifySocketConnection.
        Client.Global.PingMessage pingMessage = new Client.Global.PingMessage();
        SendMessage(pingMessage);
    }

    /// <summary>
    /// Processes packets received by the network buffer
    /// </summary>
    /// <param name="data"></param>
    public void ProcessMessages(byte[] data)
    {
        // The first byte selects the type. An empty array throws IndexOutOfRangeException here,
        // before any logging. Any byte 0 to 255 casts to some MessageType, and values with no
        // mapping are caught by the ContainsKey check below.
        MessageType messageType = (MessageType)data[0];

        // Level 1 logs the type name, its number and the local time. Level 2 adds the full byte
        // dump below.
        if (Profile.NetworkLogLevel > 0)
        {
            string time = DateTime.Now.ToString("HH:mm:ss");
            logger_.LogFormat("<color=#4444EE>[Received] <b>{0}</b> (Message {1}) @ {2}</color>", messageType, data[0], time);
        }

        if (Profile.NetworkLogLevel > 1)
        {
            // Example: bytes 01 0A FF give "01-0A-FF", which becomes "01 0x0A 0xFF". The format's
            // leading "0x" then makes "0x01 0x0A 0xFF".
            string bytes = BitConverter.ToString(data);
            bytes = bytes.Replace("-", " 0x");
            logger_.LogFormat("<color=#3333DD>[Received] Bytes: 0x{0}</color>", bytes);
        }

        // The gate checks OnMessage, not serverMessages. Because the constructor seeded OnMessage
        // from serverMessages' keys, a type passing here also has a class to look up on the next
        // step.
        if (!OnMessage.ContainsKey(messageType))
        {
            // Unmapped types are logged by number and dropped without raising OnAnyMessage.
            logger_.LogFormat("Message #{0} is deprecated or not yet implemented.", (int)messageType);
            return;
        }

        Server.BaseMessage message = null;

        try
        {
            // The whole packet, including its type byte, is passed as the single constructor
            // argument. A byte[] cannot convert to object[], so it is wrapped as one argument
            // rather than spread out. Exceptions thrown inside the message constructor arrive
            // wrapped in TargetInvocationException.
            message = (Server.BaseMessage)Activator.CreateInstance(serverMessages[messageType], data);

            if (Profile.NetworkDebugMessages)
            {
                // The message is recorded before any handler runs, so it stays in the debug list
                // even if a handler then throws.
                receivedMessages_.Add(message);
            }

            // The typed handler runs before OnAnyMessage. If it throws, OnAnyMessage is skipped
            // and the exception leaves this method, unless it matches the filter below.
            OnMessage[messageType].Invoke(message);
            OnAnyMessage.Invoke(message);
        }
        catch (System.Reflection.TargetInvocationException tie) when (tie.InnerException is NetworkMessageParseException)
        {
            // The parse exception is unwrapped and rethrown, so callers see
            // NetworkMessageParseException itself rather than the reflection wrapper. Other
            // constructor failures still propagate wrapped in TargetInvocationException.
            NetworkMessageParseException ex = (NetworkMessageParseException)tie.InnerException;
            logger_.LogException(ex);
            throw ex;
        }
    }

    /// <summary>
    /// Sends a message to the server through the socket service
    /// </summary>
    /// <param name="msg"></param>
    public override void SendMessage(Client.BaseMessage msg)
    {
        // Serialized once, so the bytes logged and the bytes sent are the same array.
        byte[] msgData = msg.Serialize();

        if (Profile.NetworkLogLevel > 0)
        {
            string time = DateTime.Now.ToString("HH:mm:ss");
            // MessageId is logged both as its enum name and as its byte value, matching the
            // received-message log format.
            logger_.LogFormat("<color=purple>[Sending] <b>{0}</b> (Message {1}) @ {2}</color>", msg.MessageId, (byte)msg.MessageId, time);
        }

        if (Profile.NetworkLogLevel > 1)
        {
            string bytes = BitConverter.ToString(msgData);
            bytes = bytes.Replace("-", " 0x");
            // The byte count is logged as well, which the received-message dump leaves out.
            logger_.LogFormat("<color=purple>[Sending] {0} Bytes: 0x{1}</color>", msgData.Length, bytes);
        }

        // Send failures are not caught here and go straight to the caller.
        SocketService.Send(msgData);
    }



    /// <summary>
    /// Uses unity's internet reachability api and pings the
    /// backend server to check if we are connected
    /// </summary>
    /// <returns></returns>
    public override bool VerifySocketConnection()
    {
        // Starts false and is set by only one of the two branches below. The return value
        // therefore reflects either the unreachable case or the ping result.
        bool canConnectToServer = false;

        // When Unity reports no network at all, no ping is attempted, so a check with no network
        // does no socket work.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            canConnectToServer = false;
        }
        else
        {
            // Only reached when some network route exists, and the real answer then comes from
            // pinging through the socket.
            canConnectToServer = TestSocketConnection();
        }

        // Both failure paths raise the connection-lost event. A successful check raises nothing,
        // so listeners hear only about losses.
        if(!canConnectToServer)
        {
            RaiseOnClientConnectionLost();

        }
     
        return canConnectToServer;
    }

    /// <summary>
    /// Repeats SendMessage's logging in brown but sends through SocketService.Ping. Its boolean
    /// result decides the outcome, with no round trip through ProcessMessages.
    /// </summary>
    private bool TestSocketConnection()
    {
        Client.Global.PingMessage pingMessage = new Client.Global.PingMessage();
        byte[] msgData = pingMessage.Serialize();

        if (Profile.NetworkLogLevel > 0)
        {
            string time = DateTime.Now.ToString("HH:mm:ss");
            logger_.LogFormat("<color=brown>[Sending] <b>{0}</b> (Message {1}) @ {2}</color>", pingMessage.MessageId, (byte)pingMessage.MessageId, time);
        }

        if (Profile.NetworkLogLevel > 1)
        {
            string bytes = BitConverter.ToString(msgData);
            bytes = bytes.Replace("-", " 0x");
            logger_.LogFormat("<color=brown>[Sending] {0} Bytes: 0x{1}</color>", msgData.Length, bytes);
        }

        // Try to send the message to see if it works
        try
        {
            // The socket service's own verdict is returned directly. This method adds no timeout
            // or retry of its own.
            return SocketService.Ping(msgData);
        }
        catch (Exception exception)
        {
            // Logged through Unity's Debug rather than logger_. The exception is swallowed so that
            // any failure reads as "cannot connect".
            Debug.LogException(exception);
            return false;
        }
    }
    /// <summary>
    /// Returns the list of received messages from the server
    /// </summary>
    /// <returns></returns>
    public override List<Server.BaseMessage> GetReceivedMessages()
    {
            // A warning only. The list is still returned, and is most likely empty because nothing
            // was recorded while the flag was off.
            if (!Profile.NetworkDebugMessages)
            {
                Debug.LogWarning("GetReceivedMessages() requested from the Network Service, however Network Debug Messages in SharedInfoProfile is turned off. This will likely be empty.");
            }
            // The same list instance is handed out each time, so callers see later additions and
            // share any changes they make to it.
            return receivedMessages_;
    }

}
