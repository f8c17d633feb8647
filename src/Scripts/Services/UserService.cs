/*
 * Keeps the client's model of the signed-in player and keeps it in step with the server. The
 * constructor registers a handler for each server message type it uses. Each handler casts the
 * incoming BaseMessage to its concrete class, updates shared state such as inventory_,
 * accountFlags_, userInfo_, statistics_ or settings_, and raises the matching event. Logins and
 * registrations connect first and send their request from a one-shot OnConnected handler. Setting
 * changes are tracked in changedSettings_ and written to PlayerPrefs, and also to the server once
 * OnLoadHomePage has set isLoggedIn_.
 */
using System;
using System.Collections.Generic;
using BMG;
using Client;
using Server;
using BaseMessage = Server.BaseMessage;
using Shop;
using UnityEngine;

public class UserService : IUserService
{
    // Fields

    protected INetworkService networkService_;
    /// <summary>
    /// The constructor switches this logger on before any callback is registered, so the LogFormat
    /// calls in the login methods reach an enabled logger.
    /// </summary>
    protected IServiceLogger Logger;

    protected PlatformConfig platformConfig_;

    protected UserSettings settings_;
    protected UserStatistics statistics_;
    /// <summary>
    /// Current permission level; changed only through CurrentBrand, whose setter raises
    /// OnBrandChanged only when the new value differs.
    /// </summary>
    protected PermissionLevel brand_;

    /// <summary>
    /// Local clock time at which the daily bonus win becomes available again. It starts as
    /// default(DateTime), whose year is 1, which DailyBonusWinTimeRemaining treats as unknown.
    /// OnLastBonusWinTime sets it through that property's setter.
    /// </summary>
    protected DateTime dailyBonusWinAvailableDateTime_;

    /// <summary>
    /// True from OnLoadHomePage until the next disconnect, or until written through IsLoggedIn. It
    /// decides whether SaveSettings sends changed settings to the server and whether
    /// UpdateSettingsFromLocal reapplies PlayerPrefs values over server settings.
    /// </summary>
    protected bool isLoggedIn_;
    /// <summary>
    /// Becomes true after the first AccountFlags message is handled and is not cleared anywhere in
    /// this class. It tells callers that accountFlags_ holds server data rather than the empty
    /// object made at construction.
    /// </summary>
    protected bool isAccountFlagsReceived_;

    /// <summary>
    /// Set true only by HandleServerNameChangeRequired, and only when the message asks for a new
    /// name. A message saying no change is needed leaves the current value in place, so clearing it
    /// is left to callers through IsNameChangeRequired.
    /// </summary>
    protected bool isNameChangeRequired_;

    /// <summary>
    /// Counts wrong answers to the current captcha question. A new question, a correct answer and
    /// ResetCaptcha all set it back to 0, and each wrong answer adds 1. Nothing in this class
    /// compares it with captchaMaxTries_.
    /// </summary>
    protected int captchaFailureCount_;

    /// <summary>
    /// Set in OnServerAfterGameScreenData when a trial account reaches five played plus
    /// disconnected games during this run. It is not reset in this class, so it stays true for the
    /// life of this service object. TrialExpiredThisSession returns it.
    /// </summary>
    public bool trialExpiredThisSession;

    // Public Properties

    public override UserSettings Settings => settings_;
    /// <summary>
    /// Returns the statistics object last received in OnUserStatistics. OnServerAfterGameScreenData
    /// and OnReferAFriendUpdate change its counters in place between server updates, and the next
    /// UserStatistics message replaces it whole.
    /// </summary>
    public override UserStatistics Statistics => statistics_;
    public override UserInformation UserInfo => userInfo_;
    /// <summary>
    /// Returns the live accountFlags_ object. OnServerAfterGameScreenData clears IsTrial through
    /// this property. Each AccountFlags message replaces the whole object, which drops any local
    /// edits made since the last one.
    /// </summary>
    public override UserAccountFlags AccountFlags => accountFlags_;
    public override UserServerFlags ServerFlags => serverFlags_;
    public override Dictionary<int, RankedInformation> RankedInfoMap => rankedInfoMap_;
    public override List<int> EarnedAchievements => earnedAchievements_;
    public override UserInventory Inventory => inventory_;
    /// <summary>
    /// The same list instance is kept for the life of the service: OnActiveGamesModes clears and
    /// refills it, so a caller holding this reference sees the new modes.
    /// </summary>
    public override List<int> ActiveGameModes => activeGameModes_;
    /// <summary>
    /// Unlike ActiveGameModes, OnFriendReferralCodes swaps in the message's own list, so a
    /// reference taken earlier keeps the old codes.
    /// </summary>
    public override List<FriendReferral> ReferralCodes => referralCodes;

    public override bool IsLoggedIn
    {
        get => isLoggedIn_;

        // The setter only writes the flag. Unlike OnLoadHomePage, it neither saves pending
        // settings nor raises OnLoginCompleted.
        set
        {
            isLoggedIn_ = value;
        }
    }

    public override bool IsAccountFlagsReceived => isAccountFlagsReceived_;

    /// <summary>
    /// Must hold the wanted name before the server answers a name change. On success,
    /// HandleServerNameChangeResult copies this value into UserInfo.Username, because
    /// ChangeUserName does not store its argument.
    /// </summary>
    public override string RequestedNewAccountName
    {
        get => requestedNewAccountName_;

        set
        {
            requestedNewAccountName_ = value;
        }
    }
    public override bool IsNameChangeRequired
    {
        get => isNameChangeRequired_;

        set
        {
            isNameChangeRequired_ = value;
        }
    }

    /// <summary>
    /// Fixed at 3 by captchaMaxTries_ and not changed in this class. It is exposed for callers,
    /// while HandleServerCaptchaResult only counts failures.
    /// </summary>
    public override int CaptchaMaxTries => captchaMaxTries_;
    public override string CaptchaActiveQuestion => captchaActiveQuestion_;

    public override int DailyBonusWinTimeRemaining
    {
        get
        {
            // A date with a year before 2000 counts as unset, which covers the default value (year
            // 1) before any LastBonusWinTime message. That date is replaced with a moment 23
            // seconds ahead, so the first read returns about 23 and later reads count down toward
            // that moment.
            if (dailyBonusWinAvailableDateTime_.Year < 2000)
            {
                dailyBonusWinAvailableDateTime_ = DateTime.Now.AddSeconds(23);
            }

            // Seconds between now and the stored moment. Convert.ToInt32 rounds the double to the
            // nearest integer, with halves going to even. Once the moment has passed, the result
            // is negative rather than clamped to 0.
            return Convert.ToInt32((dailyBonusWinAvailableDateTime_ - DateTime.Now).TotalSeconds);
        }
        set {
            // The incoming value is taken as seconds already elapsed since the last bonus win, and
            // availability is set SECONDS_IN_23_HOURS after that win. Example: a value of 3600
            // stores now − 3600 s + SECONDS_IN_23_HOURS, so an immediate read returns
            // SECONDS_IN_23_HOURS − 3600. A value larger than SECONDS_IN_23_HOURS stores a past
            // moment, and the getter then returns a negative number.
            int normalizedValue = value;

            DateTime maxTime = DateTime.Now.AddSeconds(-1 * normalizedValue);
            dailyBonusWinAvailableDateTime_ = maxTime.AddSeconds(TimeUtils.SECONDS_IN_23_HOURS);
        }
     }

    // Non-Public Fields

    private readonly string KEY_PREFIX = UserSettings.USER_SETTING_KEY_PREFIX;

    /// <summary>
    /// Local copy of the player's selections, which callers edit and SaveSelections sends.
    /// OnSelectionSettings replaces it with a fresh clone of the server's selections.
    /// </summary>
    protected UserSelections userSelections_ = new UserSelections();
    /// <summary>
    /// A second, independent clone of the last server selections. Local edits to Selections do not
    /// touch it, so it still shows what the server sent.
    /// </summary>
    protected UserSelections remoteSelections_ = new UserSelections();

    protected UserInformation userInfo_ = new UserInformation();
    protected UserAccountFlags accountFlags_ = new UserAccountFlags();
    protected UserServerFlags serverFlags_ = new UserServerFlags();

    protected Dictionary<int, RankedInformation> rankedInfoMap_ = new Dictionary<int, RankedInformation>();
    protected List<int> earnedAchievements_ = new List<int>();

    protected UserInventory inventory_ = new UserInventory();
    protected List<int> activeGameModes_ = new List<int>();

    /// <summary>
    /// Setting types changed since the last logged-in save. Because it is a set, several changes to
    /// one setting are kept as one entry, and the current value is what gets saved. It is cleared
    /// only after a logged-in save, so changes made while logged out stay pending and reach the
    /// server on the first save after login.
    /// </summary>
    private HashSet<UserSettings.Type> changedSettings_ = new HashSet<UserSettings.Type>();

    /// <summary>
    /// Name the player asked for. See RequestedNewAccountName for why it must be set before the
    /// server's name change result arrives.
    /// </summary>
    protected string requestedNewAccountName_ = string.Empty;

    protected string captchaActiveQuestion_ = string.Empty;
    protected int captchaMaxTries_ = 3;

    protected List<FriendReferral> referralCodes = new List<FriendReferral>();

    // Public Constructors

    public UserService(
        INetworkService networkService,
        SharedInfoProfile profile,
        IServiceLogger logger,
        PlatformConfig platformConfig
        )
    {
        Logger = logger;
        // Logging is switched on before any handler is registered. The login methods below replace
        // passwords and tickets with asterisks in their own LogFormat calls.
        Logger.IsEnabled = true;

        networkService_ = networkService;

        platformConfig_ = platformConfig;

        // INetworkService callbacks
        networkService.OnConnectionFailed += OnConnectionFailed;
        // A failed connection is passed on as OnSendMessageToServerFailed. A disconnect only
        // clears isLoggedIn_, which switches SaveSettings back to local-only saving.
        networkService.OnDisconnected += OnDisconnected;

        // Register Server callbacks
        networkService_.RegisterCallback(MessageType.ConnectionStatus, OnConnectionStatus);
        // Each registration pairs one MessageType with a handler that casts the BaseMessage to a
        // specific message class. A MessageType must be paired with the handler whose cast matches
        // it, or the cast throws when that message arrives.
        networkService_.RegisterCallback(MessageType.LoadHomePage, OnLoadHomePage);
        networkService_.RegisterCallback(MessageType.UserStatistics, OnUserStatistics);
        networkService_.RegisterCallback(MessageType.SettingsInformation, OnSettingsInformation);
        networkService_.RegisterCallback(MessageType.SelectionSettings, OnSelectionSettings);
        networkService_.RegisterCallback(MessageType.UserInformation, OnUserInformation);
        networkService_.RegisterCallback(MessageType.AccountFlags, OnAccountFlags);
        networkService_.RegisterCallback(MessageType.ServerFlags, OnServerFlags);
        networkService_.RegisterCallback(MessageType.CurrencyMultiplier, OnCurrencyMultiplier);
        networkService_.RegisterCallback(MessageType.ActiveGameModes, OnActiveGamesModes);
        networkService_.RegisterCallback(MessageType.RankedInfo, OnRankedInformation);
        networkService_.RegisterCallback(MessageType.LastBonusWinTime, OnLastBonusWinTime);

        // Captcha messages.
        networkService_.RegisterCallback(MessageType.CaptchaQuestion, HandleServerCaptchaQuestion);
        networkService_.RegisterCallback(MessageType.CaptchaResult, HandleServerCaptchaResult);

        networkService_.RegisterCallback(MessageType.PurchasedCharacters, OnPurchasedCharacters);
        networkService_.RegisterCallback(MessageType.PurchasedHouses, OnPurchasedHouses);
        networkService_.RegisterCallback(MessageType.PurchasedBackgrounds, OnPurchasedBackgrounds);
        networkService_.RegisterCallback(MessageType.PurchasedDeathAnimations, OnPurchasedDeathAnimations);
        networkService_.RegisterCallback(MessageType.PurchasedLobbyIcons, OnPurchasedLobbyIcons);
        networkService_.RegisterCallback(MessageType.PurchasedPacks, OnPurchasedPacks);
        networkService_.RegisterCallback(MessageType.PurchasedPets, OnPurchasedPets);
        networkService_.RegisterCallback(MessageType.PurchasedScrolls, OnPurchasedScrolls);
        networkService_.RegisterCallback(MessageType.PurchasedTaunts, OnPurchasedTaunts);
        networkService_.RegisterCallback(MessageType.PurchasedAccountItems, OnPurchasedAccountItems);

        networkService_.RegisterCallback(MessageType.TicketsOwned, HandleServerOnTicketsOwned);
        networkService_.RegisterCallback(MessageType.PopupTicketInfo, HandleServerOnPopupTicketInfo);
     
        networkService_.RegisterCallback(MessageType.ProductPurchaseResult, OnProductPurchaseResult);

        networkService_.RegisterCallback(MessageType.RedeemMessage, OnRedeemMessage);

        networkService_.RegisterCallback(MessageType.CauldronStatus, OnServerCauldronStatus);
        networkService_.RegisterCallback(MessageType.UpdateTownPoints, HandleServerUpdateTownPoints);
        networkService_.RegisterCallback(MessageType.UpdateMeritPoints, HandleServerUpdateMeritPoints);

        networkService_.RegisterCallback(MessageType.EarnedAchievements, HandleServerOnEarnedAchievements);
        // The plural and the singular achievement messages share one handler. It casts both to
        // EarnedAchievementsMessage and adds only ids not already held.
        networkService_.RegisterCallback(MessageType.EarnedAchievement, HandleServerOnEarnedAchievements);

        networkService_.RegisterCallback(MessageType.ReferAFriendUpdate, OnReferAFriendUpdate);

        networkService_.RegisterCallback(MessageType.TutorialStatus, OnTutorialStatus);

        networkService_.RegisterCallback(MessageType.NameChangeRequired, HandleServerNameChangeRequired);
        networkService_.RegisterCallback(MessageType.CheckUsernameResult, HandleServerCheckUsernameResult);
        networkService_.RegisterCallback(MessageType.NameChangeResult, HandleServerNameChangeResult);

        networkService_.RegisterCallback(MessageType.AccountItemConsumed, OnAccountItemConsumed);
        networkService_.RegisterCallback(MessageType.ScrollConsumed, OnScrollConsumed);
        networkService_.RegisterCallback(MessageType.TauntConsumed, OnTauntConsumed);
        networkService_.RegisterCallback(MessageType.TicketConsumed, HandleServerOnTicketConsumed);

        networkService_.RegisterCallback(MessageType.RegistrationResult, OnRegistrationResult);
        networkService_.RegisterCallback(MessageType.LinkingFailure, OnLinkingFailure);
        networkService_.RegisterCallback(MessageType.LoginResult, OnLoginResult);
        networkService_.RegisterCallback(MessageType.SteamLoginAccountNotLinked, SteamLoginAccountNotLinked);

        networkService_.RegisterCallback(MessageType.SuccessfulAccountCreationOrLinking, OnSuccessfulAccountCreationOrLinking);
        networkService_.RegisterCallback(MessageType.AfterGameScreenData, OnServerAfterGameScreenData);

        networkService_.RegisterCallback(MessageType.ReferralCodes, OnFriendReferralCodes);
        networkService_.RegisterCallback(MessageType.ReferralFeedback, OnFriendReferralFeedback);

        // Settings start from the type's defaults. UILanguage and then the other stored values are
        // layered on from PlayerPrefs before any server data arrives.
        settings_ = new UserSettings();

        // The UI language defaults to 1, and a stored value below 1 is raised to 1. When the
        // stored value is 1 or more, GetSettingsFromLocal below finds UILanguage already equal and
        // does not call SetUILanguage for it.
        int lastRequestedUILanguage = 1;
        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.UILanguage))
        {
            lastRequestedUILanguage = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.UILanguage);
            if (lastRequestedUILanguage < 1)
            {
                lastRequestedUILanguage = 1;
            }
        }

        settings_.UILanguage = (int)lastRequestedUILanguage;

        // isLoggedIn_ is still false here. Every stored value that differs from the defaults goes
        // through its public setter, so it is recorded in changedSettings_ and its events are
        // raised. Nothing is sent to the server until a logged-in SaveSettings.
        GetSettingsFromLocal();
    }

    public override void SetGameRules(GameRules gameRules)
    {
        // ActiveGameRules must be set before any AfterGameScreenData message arrives, because
        // OnServerAfterGameScreenData looks up the game mode and the draw rule in it.
        ActiveGameRules = gameRules;
    }

    // Public Methods

    public override void Login(
        string username,
        string password,
        LoginType loginType,
        int buildId,
        String steamId = ""
    )
    {
        // The password is not passed to the formatter; a fixed mask takes its place. steamId is
        // logged as given, which is empty when the default is used.
        Logger.LogFormat(
            "Logging in. username: {0}, password: ******, loginType: {1}, platform: {2}, build: {3}, steamId: {4}",
            username,
            loginType,
            platformConfig_.Platform,
            buildId,
            steamId);

        // The variable is declared as null first so the lambda can refer to itself and unsubscribe
        // after sending. The login message goes out once, on the next OnConnected event, and later
        // connections do not resend it.
        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            networkService_.SendMessage(new Client.Login.LoginMessage(username, password, loginType, platformConfig_.Platform, buildId, steamId));
            networkService_.OnConnected -= handler;
        };
        // The handler must be subscribed before Connect. If the connection completes and raises
        // OnConnected during Connect, a handler added afterwards would miss that event and the
        // login would not be sent.
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void LoginViaSteamUsername(
        UInt64 steam_id,
        string username,
        string password,
        LoginType loginType,
        int buildId
    )
    {
        // Same connect-then-send pattern as Login. The format indices are out of order: steam_id
        // is argument 4 but appears third in the text.
        Logger.LogFormat(
            "Logging in. username: {0}, password: ******, steamID {4}, loginType: {1}, platform: {2}, build: {3}",
            username,
            loginType,
            platformConfig_.Platform,
            buildId,
            steam_id);

        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            networkService_.SendMessage(new Client.Login.LoginSteamWithUsernameMessage(steam_id, username, password, loginType, platformConfig_.Platform, buildId));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void LoginViaSteamIdAndAuthTicket(
        UInt64 steam_id,
        string ticket,
        LoginType loginType,
        int buildId
    )
    {
        // The auth ticket is replaced by a mask passed as the last format argument, so the ticket
        // itself does not reach the log.
        Logger.LogFormat(
            "Logging in. steamID {3}, authticket: {4}, loginType: {0}, platform: {1}, build: {2}",
            loginType,
            platformConfig_.Platform,
            buildId,
            steam_id,
            "******");

        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            networkService_.SendMessage(new Client.Login.LoginSteamWithIDAndAuthTicket(steam_id, ticket, loginType, platformConfig_.Platform, buildId));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void LoginViaFacebook(
        string facebookId,
        string facebookToken,
        LoginType type,
        int buildId
    )
    {
        Logger.LogFormat(
            "Logging in via Facebook. Id: {0}, type: {3}, platform: {1}, build: {2}, token: {4}",
            facebookId,
            platformConfig_.Platform,
            buildId,
            type,
            "******");

        Action handler = null;
        handler = () =>
        {
            // This is the only login path that logs when the connection opens. The send and
            // self-removal follow the same one-shot pattern as Login.
            Logger.Log("LoginViaFacebook Connected!");
            networkService_.SendMessage(new Client.Login.LoginFacebookMessage(facebookId, facebookToken, type, platformConfig_.Platform, buildId));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void RequestReferralCodes()
    {
        // Sent on the current connection without calling Connect, so it relies on a connection
        // that is already open. The reply arrives through OnFriendReferralCodes.
        networkService_.SendMessage(new Client.Home.RequestCodesMessage());
    }

    // Connection

    protected void OnConnectionFailed(string reason)
    {
        // The connection failure text is passed on as a send failure. No login state changes here.
        RaiseOnSendMessageToServerFailed(reason);
    }

    protected void OnDisconnected(DisconnectReason reason, string description, string trace)
    {
        isLoggedIn_ = false;
    }


    // Game Selection

    public override UserSelections Selections => userSelections_;
    public override UserSelections RemoteSelections => remoteSelections_;

    // Server Messages
    protected void OnConnectionStatus(BaseMessage msg)
    {
        ConnectionStatusMessage statusMessage = (ConnectionStatusMessage)msg;
        int status = statusMessage.Status;
        int suspensionTime = statusMessage.SuspensionTime;
        int reason = statusMessage.Reason;
        string directMessage = statusMessage.DirectMessage;

        // The fields are copied out one by one and forwarded unchanged. What the status and reason
        // codes mean is left to the event's subscribers.
        RaiseOnConnectionStatus(status, suspensionTime, reason, directMessage);
    }

    protected void OnRegistrationResult(BaseMessage msg)
    {
        RegistrationResultMessage message = (RegistrationResultMessage)msg;
        // The registration status goes straight to subscribers; this class keeps no registration
        // state.
        RaiseOnRegistrationStatus(message.Status);
    }

    protected void OnLinkingFailure(BaseMessage msg)
    {
        LinkingFailureMessage message = (LinkingFailureMessage)msg;
        RaiseOnLinkingFailure(message.Reason);
    }

    private void OnSuccessfulAccountCreationOrLinking(BaseMessage obj)
    {
        RaiseOnSuccessfulAccountCreationOrLinking();
    }

    protected void OnLoadHomePage(BaseMessage msg)
    {
        // Any messages that are not consistently sent are not good for
        // for checking if Login is Completelex.g not all users have captcha messages
        ResetCaptcha();

        // isLoggedIn_ must be set before SaveSettings, because SaveSettings sends pending setting
        // changes to the server only when logged in. In the other order, changes made before login
        // would only be written to PlayerPrefs here. In this class, this message, not LoginResult,
        // is what completes login.
        isLoggedIn_ = true;
        // setting if the user has logged in.
        SaveSettings();
        // might be good to save them at this point

        RaiseOnLoginCompleted();
    }

    /// <summary>
    /// Captcha resets should be local, server messages just fill information.
    /// </summary>
    protected void ResetCaptcha()
    {
        captchaFailureCount_ = 0;
        captchaActiveQuestion_ = string.Empty;
    }

    protected void OnUserStatistics(BaseMessage msg)
    {
        // The whole statistics object is replaced, which discards any local increments made by
        // OnServerAfterGameScreenData or OnReferAFriendUpdate since the last server copy.
        statistics_ = ((UserStatisticsMessage)msg).Statistics;
    }

    protected void OnSettingsInformation(BaseMessage msg)
    {
        // Server settings replace the local object outright. If already logged in,
        // UpdateSettingsFromLocal then reapplies every PlayerPrefs value that differs and saves,
        // so the device's values win and are sent back. Before login, the server values stand as
        // received.
        settings_ = ((SettingsInformationMessage)msg).Settings;
        UpdateSettingsFromLocal();
        RaiseOnUserSettingsInformationReceived();
    }

    protected void OnSelectionSettings(BaseMessage msg)
    {      
        UserSelections selections = ((SelectionSettingsMessage)msg).Selections;

        // Note:  If you are adding something new to the User Selections
        // add it to the Clone method in the UserSelections class.
        remoteSelections_ = selections.Clone();
        // Two separate clones are taken so that editing Selections leaves RemoteSelections as the
        // server sent it. Any field that Clone skips is lost from both copies.
        userSelections_ = selections.Clone();
    }

    protected void OnUserInformation(BaseMessage msg)
    {
        UserInformationMessage information = (UserInformationMessage)msg;

        // The name, the id and both currency totals are overwritten from the message. The currency
        // multipliers are left as they were; OnCurrencyMultiplier sets them.
        userInfo_.Username = information.Username;
        userInfo_.AccountId = information.AccountId;

        userInfo_.CurrencyTotal[CurrencyType.TownPoints] = information.TownPoints;
        userInfo_.CurrencyTotal[CurrencyType.MeritPoints] = information.MeritPoints;

        RaiseOnUserInformationChanged(userInfo_);
    }

    protected void OnCurrencyMultiplier(BaseMessage msg)
    {
        CurrencyMultiplierMessage message = (CurrencyMultiplierMessage)msg;

        // The multipliers are stored without raising an event, so code that shows them has to read
        // UserInfo again itself.
        userInfo_.CurrencyMultiplier[CurrencyType.TownPoints] = message.TownPoints;
        userInfo_.CurrencyMultiplier[CurrencyType.MeritPoints] = message.MeritPoints;
    }

    protected void OnAccountFlags(BaseMessage msg)
    {
        AccountFlagsMessage information = (AccountFlagsMessage)msg;

        accountFlags_ = information.flags;

        // A trial account is converted on arrival if it already has five or more played plus
        // disconnected games, or if it is no longer restricted. Example: 3 played and 2
        // disconnected sum to 5, so WasTrial becomes true and IsTrial false. The counts come from
        // whatever statistics_ holds at this moment.
        if (accountFlags_.IsTrial)
        {
            // Old Trials need to have this logic applied.  Mobile User Hasve wrong information.
            if (Statistics.GamesPlayed + Statistics.GamesDisconnected >= 5 || !accountFlags_.IsRestricted)
            {
                accountFlags_.WasTrial = true;
                accountFlags_.IsTrial = false;
            }
        }

        // The flag is marked received only after the trial adjustment, so subscribers to
        // OnAccountFlagsChanged and readers of IsAccountFlagsReceived see the adjusted flags.
        isAccountFlagsReceived_ = true;
        RaiseOnAccountFlagsChanged(accountFlags_);
    }

    protected void OnServerFlags(BaseMessage msg)
    {
        ServerFlagsMessage message = (ServerFlagsMessage)msg;

        // Hook to the OnServerFlagChanged event.
        serverFlags_.OnServerFlagChanged += HandleOnServerFlagsChanged;
        // The handler is attached only around SetFlags, so only the flag changes caused by this
        // message are forwarded as OnServerFlagChanged. Changes made to serverFlags_ elsewhere
        // raise nothing from this class.
        serverFlags_.SetFlags(message.flags);
        serverFlags_.OnServerFlagChanged -= HandleOnServerFlagsChanged;
    }

    void HandleOnServerFlagsChanged(int key, bool value)
    {
        RaiseOnServerFlagChanged(key, value);
    }


    protected void OnRankedInformation(BaseMessage msg)
    {
        RankedInfoUpdateMessage information = (RankedInfoUpdateMessage)msg;

        var rankInfo = information.rankedInfo;

        // The previous entry for the same game mode supplies PreviousSeasonHigh and
        // PreviousSeasonRating before it is overwritten. Example: a stored SeasonHighRating of
        // 1500 and SeasonRating of 1420 become the new entry's previous values. The first message
        // for a mode, or a null stored entry, leaves those fields as the message set them.
        if (rankedInfoMap_.ContainsKey(information.rankedInfo.GameMode))
        {
            var previousRankInfo = rankedInfoMap_[information.rankedInfo.GameMode];
            if (previousRankInfo != null)
            {
                rankInfo.PreviousSeasonHigh = previousRankInfo.SeasonHighRating;
                rankInfo.PreviousSeasonRating = previousRankInfo.SeasonRating;
            }
        }

        rankedInfoMap_[rankInfo.GameMode] = rankInfo;
        RaiseOnRankedInformationChanged(rankInfo);
    }

    protected void OnLastBonusWinTime(BaseMessage msg)
    {
        LastBonusWinTimeMessage information = (LastBonusWinTimeMessage)msg;
        // The value goes through the property setter, which turns elapsed seconds into an
        // availability time. The raised value is then read back through the getter, so it is the
        // remaining time, not the number the server sent.
        DailyBonusWinTimeRemaining = information.LastBonusWinTime;

        RaiseOnLastBonusWinTimeChanged(DailyBonusWinTimeRemaining);
    }

    // Captcha Messages

    /// <summary>
    /// If this method is called there is a question needing an answer.  Handle the show logic.
    /// </summary>
    /// <param name="msg"></param>
    protected void HandleServerCaptchaQuestion(BaseMessage msg)
    {
        var message = (CaptchaQuestion)msg;

        // A new question always starts with a clean failure count and replaces any question still
        // unanswered.
        captchaFailureCount_ = 0;
        captchaActiveQuestion_ = message.Question;
        RaiseOnCaptchaQuestion(message.Question);
    }

    /// <summary>
    /// Handle the result from the person trying to answer this captcha.
    /// Pass the value along to the UI to update or show over.
    /// If this is false and this service goes into "captchaMode"
    /// </summary>
    /// <param name="msg"></param>
    protected void HandleServerCaptchaResult(BaseMessage msg)
    {
        var message = (CaptchaResult)msg;

        // If successful then reset the state and stop showing any question.
        if (message.Status)
        {
            // Only a correct answer clears the question. After a wrong answer
            // captchaActiveQuestion_ keeps the old text, so CaptchaActiveQuestion still reports a
            // pending question.
            captchaActiveQuestion_ = string.Empty;
            captchaFailureCount_ = 0;
        }
        else
        {
            // If we did not get an answer right then increment our values up to MAX_CAPTCHA_TRIES and inform the UI to work.
            captchaFailureCount_ += 1;
        }
        // Subscribers get the outcome and the running failure count. After three wrong answers in
        // a row the count is 3; after a success it is 0.
        RaiseOnCaptchaResult(message.Status, captchaFailureCount_);
    }

    // Game Modes

    protected void OnActiveGamesModes(BaseMessage msg)
    {
        ActiveGameModesMessage information = (ActiveGameModesMessage)msg;

        // The list is emptied and refilled in place. An empty activeModes leaves no active modes,
        // and the reference returned by ActiveGameModes stays valid.
        activeGameModes_.Clear();

        foreach (var mode in information.activeModes)
        {
            activeGameModes_.Add(mode);
        }

        RaiseOnActiveGameModesChanged();
    }

    // Server Purchases

    /// <summary>
    /// Sets the Inventory for the type and items.
    /// For characters, houses, and single purchase items such as Packs and Characters.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="items"></param>
    protected void SetSinglePurchaseItems(
        UserItemType type,
        IList<int> items)
    {
        // The category is replaced, not merged: items missing from the server's list disappear
        // locally, and each listed item is held with a count of 1. Scrolls, taunts and tickets
        // carry counts, so they take their whole collection from the message instead.
        inventory_[type].Clear();

        foreach (var item in items)
        {
            inventory_[type].Add(item, 1);
        }
    }

    protected void OnProductPurchaseResult(BaseMessage msg)
    {
        ProductPurchaseResult result = ((ProductPurchaseResultMessage)msg).Result;
        ProductPurchaseResult.ResultCode resultCode = result.Code;
        // Only an Eligible result changes the inventory. Every other result code is ignored by
        // this handler and raises no event.
        switch (resultCode)
        {
            case ProductPurchaseResult.ResultCode.Eligible:
                UpdateInventory(result);
                break;
        }
    }

    /// <summary>
    /// Update the users inventory using the ProductPurchaseResult.
    /// This information comes from a server message.  No other handling is done here.
    /// </summary>
    /// <param name="result"></param>
    private void UpdateInventory(ProductPurchaseResult result)
    {
        List<ProductItem> items = result.Items;
        int quantity = result.Quantity;

        foreach (ProductItem item in items)
        {
            // Single-ownership types are added at most once, while Scroll and Taunt stack. Item
            // types without a case here are skipped, but the event below still fires.
            switch ((UserItemType)item.Type)
            {
                case UserItemType.Character:
                    AddUserItemIfNotOwned(UserItemType.Character, item.Id);
                    break;
                case UserItemType.House:
                    AddUserItemIfNotOwned(UserItemType.House, item.Id);
                    break;
                case UserItemType.Background:
                    AddUserItemIfNotOwned(UserItemType.Background, item.Id);
                    break;
                case UserItemType.Pet:
                    AddUserItemIfNotOwned(UserItemType.Pet, item.Id);
                    break;
                case UserItemType.Pack:
                    AddUserItemIfNotOwned(UserItemType.Pack, item.Id);
                    break;
                case UserItemType.Scroll:
                    // The stack grows by the per-item quantity times the purchased quantity.
                    // Example: 2 scrolls per item, bought 3 times, adds 6.
                    inventory_.AddItem(UserItemType.Scroll, item.Id, (item.Quantity * quantity));
                    break;
                case UserItemType.LobbyIcon:
                    AddUserItemIfNotOwned(UserItemType.LobbyIcon, item.Id);
                    break;
                case UserItemType.DeathAnimation:
                    AddUserItemIfNotOwned(UserItemType.DeathAnimation, item.Id);
                    break;
                case UserItemType.Taunt:
                    inventory_.AddItem(UserItemType.Taunt, item.Id, (item.Quantity * quantity));
                    break;
                case UserItemType.AccountItem:
                    AddUserItemIfNotOwned(UserItemType.AccountItem, item.Id);
                    break;
            }
        }

        RaiseOnInventoryUpdatedWithPurchaseResult(result);
    }

    protected void OnRedeemMessage(BaseMessage msg)
    {
        // Two flags decide the events after the switch. isItemValid makes the redeem count as a
        // success for OnRedeemSucceeded, and isUpdateOccurring makes OnInventoryUpdated fire.
        // Points and achievement redeems set only the first, since they change no inventory.
        bool isUpdateOccurring = false;
        bool isItemValid = false;

        RedeemMessage message = (RedeemMessage)msg;
        if (message.Result == RedeemResult.Success)
        {
            int itemType = message.ItemType;
            int itemId = message.ItemId;
            UserItemType userItemType;

            // The whole grant is inside one try. An exception partway through leaves earlier
            // additions in place and skips the success event. Each case sets its flags only after
            // its additions, so the exception also suppresses the inventory event.
            try
            {
                // Essentially mimic the server logic
                switch (itemType)
                {
                    // Individual items
                    case (int)UserItemType.Character:
                    case (int)UserItemType.Pet:
                    case (int)UserItemType.Background:
                    case (int)UserItemType.House:
                    case (int)UserItemType.DeathAnimation:
                    case (int)UserItemType.LobbyIcon:
                        // These types map one to one from the message's item type, and the item id
                        // is added if it is not already owned.
                        userItemType = (UserItemType)itemType;
                        AddUserItemIfNotOwned(userItemType, itemId);
                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Pack
                    case (int)UserItemType.Pack:
                        // Handle the achievement as well
                        if (message.AdditionalValues != null)
                        {
                            // AdditionalValues must hold at least four entries, in this order:
                            // character, house, background and pet ids, each converted with
                            // Convert.ToInt32. Fewer entries throw, the catch below logs it, and
                            // the pack itself is then not added. A null array skips the extras and
                            // grants only the pack.
                            int howToPlayCharacterItemId = Convert.ToInt32(message.AdditionalValues[0]);
                            int howToPlayHouseItemId = Convert.ToInt32(message.AdditionalValues[1]);
                            int howToPlayBackgroundItemId = Convert.ToInt32(message.AdditionalValues[2]);
                            int howToPlayPetItemId = Convert.ToInt32(message.AdditionalValues[3]);

                            AddUserItemIfNotOwned(UserItemType.Character, howToPlayCharacterItemId);
                            AddUserItemIfNotOwned(UserItemType.House, howToPlayHouseItemId);
                            AddUserItemIfNotOwned(UserItemType.Background, howToPlayBackgroundItemId);
                            AddUserItemIfNotOwned(UserItemType.Pet, howToPlayPetItemId);
                        }


                        // Normal Pack
                        AddUserItemIfNotOwned(UserItemType.Pack, itemId);

                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Points
                    case (int)UserItemType.PointsPackage:
                        // For a points package, the item id itself is the number of town points
                        // added. UpdateCurrency adds it to the total and raises OnCurrencyUpdated;
                        // no inventory event follows.
                        UpdateCurrency(CurrencyType.TownPoints, itemId);

                        isItemValid = true;
                        break;

                    // Achievement
                    case (int)UserItemType.Achievement:
                        // Achievements redeemed here are added silently, because
                        // AddAchievementIfNotOwned raises no event. Only OnRedeemSucceeded reports
                        // the redeem.
                        AddAchievementIfNotOwned(itemId);

                        isItemValid = true;
                        break;

                    // HappyBirthday
                    case (int)UserItemType.HappyBirthday:
                        // Grant the HBD achievements
                        AddAchievementIfNotOwned(214);

                        // Grant the HBD cosmetics and points
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji
                        // Town points are added to the current total, not set. Every other grant
                        // in this case checks ownership first, so a repeated grant of this case
                        // would add the points again but no duplicate items.
                        UpdateCurrency(CurrencyType.TownPoints, 2760);

                        // Signal the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Birthday
                    case (int)UserItemType.Birthday10:
                        // Give Star Baker Day Achievement
                        AddAchievementIfNotOwned(214);

                        // Give HBD items
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        // Birthday10 repeats every HappyBirthday grant, then adds lobby icon 3,
                        // character 23 and pets 10 and 11. It grants 10000 points instead of 2760.
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji

                        // Normal birthday items
                        AddUserItemIfNotOwned(UserItemType.Character, 23);  // Geb
                        AddUserItemIfNotOwned(UserItemType.Pet, 10);        // Brother
                        AddUserItemIfNotOwned(UserItemType.Pet, 11);        // Sister
                        UpdateCurrency(CurrencyType.TownPoints, 10000);

                        // Signal the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Birthday 11
                    case (int)UserItemType.Birthday11:
                        // Give Star Baker Day Achievement
                        AddAchievementIfNotOwned(214);

                        // Give HBD items (all)
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        // Birthday11 keeps all Birthday10 grants and adds lobby icon 4, pets 12 to
                        // 15 and death animation 4. It grants 14400 points instead of 10000.
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Star Baker lit
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji

                        // Normal birthday items
                        AddUserItemIfNotOwned(UserItemType.Character, 23);  // Geb
                        AddUserItemIfNotOwned(UserItemType.Pet, 10);        // Brother
                        AddUserItemIfNotOwned(UserItemType.Pet, 11);        // Sister

                        // Additional pets
                        AddUserItemIfNotOwned(UserItemType.Pet, 12);        // Babuster
                        AddUserItemIfNotOwned(UserItemType.Pet, 13);        // Brother and Sister
                        AddUserItemIfNotOwned(UserItemType.Pet, 14);        // Grandma and Grandpa
                        AddUserItemIfNotOwned(UserItemType.Pet, 15);        // Sister and Black

                        // Death Animation
                        AddUserItemIfNotOwned(UserItemType.DeathAnimation, 4);   // BirthdayDeath

                        UpdateCurrency(CurrencyType.TownPoints, 14400);
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Birthday 12
                    case (int)UserItemType.Birthday12:
                        // Give Star Baker Day Achievement
                        AddAchievementIfNotOwned(214);

                        // Give HBD items (all)
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        // Birthday12 is Birthday11 plus lobby icon 5. Its points grow to 100000 −
                        // 1 = 99999.
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Star Baker lit
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 5);   // Star Baker's Inferno
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji

                        // Normal birthday items
                        AddUserItemIfNotOwned(UserItemType.Character, 23);  // Geb
                        AddUserItemIfNotOwned(UserItemType.Pet, 10);        // Brother
                        AddUserItemIfNotOwned(UserItemType.Pet, 11);        // Sister

                        // Additional pets
                        AddUserItemIfNotOwned(UserItemType.Pet, 12);        // Babuster
                        AddUserItemIfNotOwned(UserItemType.Pet, 13);        // Brother and Sister
                        AddUserItemIfNotOwned(UserItemType.Pet, 14);        // Grandma and Grandpa
                        AddUserItemIfNotOwned(UserItemType.Pet, 15);        // Sister and Black

                        // Death Animation
                        AddUserItemIfNotOwned(UserItemType.DeathAnimation, 4);   // BirthdayDeath

                        UpdateCurrency(CurrencyType.TownPoints, (100000 - 1));
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Birthday 13
                    case (int)UserItemType.Birthday13:
                        // Give Star Baker Day Achievement
                        AddAchievementIfNotOwned(214);

                        // Give HBD items (all)
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        // Birthday13 adds lobby icon 6 and pet 0 to the Birthday12 set and grants
                        // 799999 points.
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Star Baker lit
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 5);   // Star Baker's Inferno
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 6);   // The Perfect Star
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji

                        // Normal birthday items
                        AddUserItemIfNotOwned(UserItemType.Character, 23);  // Geb
                        AddUserItemIfNotOwned(UserItemType.Pet, 10);        // Brother
                        AddUserItemIfNotOwned(UserItemType.Pet, 11);        // Sister

                        // Additional pets
                        AddUserItemIfNotOwned(UserItemType.Pet, 12);        // Babuster
                        AddUserItemIfNotOwned(UserItemType.Pet, 13);        // Brother and Sister
                        AddUserItemIfNotOwned(UserItemType.Pet, 14);        // Grandma and Grandpa
                        AddUserItemIfNotOwned(UserItemType.Pet, 15);        // Sister and Black

                        // Premium cosmetics
                        AddUserItemIfNotOwned(UserItemType.Pet, 0);         // Golden Pet Rat
                        AddUserItemIfNotOwned(UserItemType.DeathAnimation, 4);  // BirthdayDeath

                        UpdateCurrency(CurrencyType.TownPoints, (800000 - 1));
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Premium Birthday Pack
                    case (int)UserItemType.PremiumBirthdayPack:
                        // Give Star Baker Day Achievement
                        AddAchievementIfNotOwned(214);

                        // Give HBD items (all)
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        // PremiumBirthdayPack is Birthday13 plus lobby icon 7, with the same
                        // 799999 points.
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Star Baker lit
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 5);   // Star Baker's Inferno
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 6);   // The Perfect Star
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 7);
                        AddUserItemIfNotOwned(UserItemType.Pack, 1);
                        AddUserItemIfNotOwned(UserItemType.Character, 24);  // Mecha Tina
                        AddUserItemIfNotOwned(UserItemType.House, 18);      // Star Bakery
                        AddUserItemIfNotOwned(UserItemType.Background, 9);  // Party Dude
                        AddUserItemIfNotOwned(UserItemType.Pet, 16);        // Brothermoji

                        // Normal birthday items
                        AddUserItemIfNotOwned(UserItemType.Character, 23);  // Geb
                        AddUserItemIfNotOwned(UserItemType.Pet, 10);        // Brother
                        AddUserItemIfNotOwned(UserItemType.Pet, 11);        // Sister

                        // Additional pets
                        AddUserItemIfNotOwned(UserItemType.Pet, 12);        // Babuster
                        AddUserItemIfNotOwned(UserItemType.Pet, 13);        // Brother and Sister
                        AddUserItemIfNotOwned(UserItemType.Pet, 14);        // Grandma and Grandpa
                        AddUserItemIfNotOwned(UserItemType.Pet, 15);        // Sister and Black

                        // Premium cosmetics
                        AddUserItemIfNotOwned(UserItemType.Pet, 0);         // Golden Pet Rat
                        AddUserItemIfNotOwned(UserItemType.DeathAnimation, 4);  // BirthdayDeath

                        UpdateCurrency(CurrencyType.TownPoints, (800000 - 1));
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Scroll
                    case (int)UserItemType.Scroll:
                        // This calls AddItem without the ownership check used for single items, so
                        // a scroll already held is added again rather than skipped.
                        inventory_.AddItem(UserItemType.Scroll, itemId);

                        isUpdateOccurring = true;
                        isItemValid = true;

                        break;

                    // Hmong Red Pack
                    case (int)UserItemType.HmongPackRed:
                        AddUserItemIfNotOwned(UserItemType.Character, 33);
                        // The loop bound is inclusive, so scroll ids 0 through 60, which is 61
                        // ids, each get 30 more. These stack on top of existing counts.
                        for (int i = 0; i <= 60; i++)
                        {
                            inventory_.AddItem(UserItemType.Scroll, i, 30);
                        }

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Hmong Green Pack
                    case (int)UserItemType.HmongPackGreen:
                        // Add the purchased items to the user's inventory
                        AddUserItemIfNotOwned(UserItemType.Character, 37); // Hmong Nailya (4th Architect)
                        AddUserItemIfNotOwned(UserItemType.Character, 38); // Hmong Koob Tsav (5th Architect)

                        // Scrolls
                        inventory_.AddItem(UserItemType.Scroll, 62, 30); // Hmong Spell IX (Bug Collector)
                        inventory_.AddItem(UserItemType.Scroll, 63, 30); // Hmong Spell X (Madness)

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Hmong Purple Pack
                    case (int)UserItemType.HmongPackPurple:
                        AddAchievementIfNotOwned(214);
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 10);  // HM_1
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 11);  // HM_2
                        AddUserItemIfNotOwned(UserItemType.Character, 44);  // Koob
                        AddUserItemIfNotOwned(UserItemType.Pet, 35);        // Hmong Toys
                        AddUserItemIfNotOwned(UserItemType.House, 33);      // Hmong Flag Red

                        // 4000 + 1600 adds 5600 town points in a single UpdateCurrency call, so
                        // one OnCurrencyUpdated event carries the new total.
                        UpdateCurrency(CurrencyType.TownPoints, 4000 + 1600);

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Hmong Premium Pack
                    case (int)UserItemType.HmongPremiumPack:
                        AddAchievementIfNotOwned(214);
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Hmong Flag Red
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 10);  // HM_1
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 11);  // HM_2
                        AddUserItemIfNotOwned(UserItemType.Character, 43);  // Setne
                        AddUserItemIfNotOwned(UserItemType.Character, 44);  // Koob
                        AddUserItemIfNotOwned(UserItemType.Character, 45);  // Gilded Setne
                        AddUserItemIfNotOwned(UserItemType.Pet, 34);        // Hmong Rats
                        AddUserItemIfNotOwned(UserItemType.Pet, 35);        // Hmong Toys
                        AddUserItemIfNotOwned(UserItemType.House, 33);      // Hmong Flag Red

                        // 8000 + 2000 adds 10000 town points in one call.
                        UpdateCurrency(CurrencyType.TownPoints, 8000 + 2000);

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Hmong 2 Premium Pack
                    case (int)UserItemType.HmongPremiumPack2:
                        // HmongPremiumPack2 repeats every HmongPremiumPack grant and adds lobby
                        // icons 5 and 6 and pet 0. It grants 799999 points.
                        AddAchievementIfNotOwned(214);
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Hmong Flag Red
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 5);   // Gilded Setne
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 6);   // Blue Haj
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 10);  // HM_1
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 11);  // HM_2
                        AddUserItemIfNotOwned(UserItemType.Character, 43);  // Setne
                        AddUserItemIfNotOwned(UserItemType.Character, 44);  // Koob
                        AddUserItemIfNotOwned(UserItemType.Character, 45);  // Gilded Setne
                        AddUserItemIfNotOwned(UserItemType.Pet, 34);        // Hmong Rats
                        AddUserItemIfNotOwned(UserItemType.Pet, 35);        // Hmong Toys
                        AddUserItemIfNotOwned(UserItemType.Pet, 0);         // Pet Rat
                        AddUserItemIfNotOwned(UserItemType.House, 33);      // Hmong Flag Red

                        UpdateCurrency(CurrencyType.TownPoints, (800000 - 1));

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Hmong 3 Premium Pack
                    case (int)UserItemType.HmongPremiumPack3:
                        // HmongPremiumPack3 is the HmongPremiumPack2 set plus lobby icon 7, with
                        // the same points.
                        AddAchievementIfNotOwned(214);
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 2);   // Star Bakery HBD icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 3);   // Star Bakery Icon
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 4);   // Hmong Flag Red
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 5);   // Gilded Setne
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 6);   // Blue Haj
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 7);   // The World Over
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 10);  // HM_1
                        AddUserItemIfNotOwned(UserItemType.LobbyIcon, 11);  // HM_2
                        AddUserItemIfNotOwned(UserItemType.Character, 43);  // Setne
                        AddUserItemIfNotOwned(UserItemType.Character, 44);  // Koob
                        AddUserItemIfNotOwned(UserItemType.Character, 45);  // Gilded Setne
                        AddUserItemIfNotOwned(UserItemType.Pet, 34);        // Hmong Rats
                        AddUserItemIfNotOwned(UserItemType.Pet, 35);        // Hmong Toys
                        AddUserItemIfNotOwned(UserItemType.Pet, 0);         // Pet Rat
                        AddUserItemIfNotOwned(UserItemType.House, 33);      // Hmong Flag Red

                        UpdateCurrency(CurrencyType.TownPoints, (800000 - 1));

                        // Set flags so we know there was a change that needs to be sent back to the UI
                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // Account
                    case (int)UserItemType.AccountItem:

                        // Account items have their own validity flag. Only the reserved id 0 and
                        // the product types listed below count as valid. An unknown id logs a
                        // warning and leaves isItemValid false, so no inventory entry and no
                        // success event follow.
                        bool isItemValid_AccountItem = false;

                        // WARNING: Make sure if this is changed to also update the UI's LongTermUnlock.Unlocked method
                        switch (itemId)
                        {
                            // Reserved
                            case 0:
                                isItemValid_AccountItem = true;
                                break;

                            // Pack is self-contained
                            case (int)UserAccountFlags.ProductType.WebPremium:
                            case (int)UserAccountFlags.ProductType.Coven:
                            case (int)UserAccountFlags.ProductType.Steam:
                            case (int)UserAccountFlags.ProductType.MobilePremium:

                                isItemValid_AccountItem = true;
                                // These products switch their ownership flag on in accountFlags_
                                // through UpdateUserAccountFlag. Id 0 is accepted without touching
                                // any flag.
                                UpdateUserAccountFlag(itemId, true);
                                break;

                            // Remove restricted item
                            case (int)UserAccountFlags.ProductType.Restricted:

                                isItemValid_AccountItem = true;
                                // Redeeming the Restricted product lifts the restriction: it
                                // passes false, so IsRestricted is cleared rather than set.
                                UpdateUserAccountFlag(itemId, false);
                                break;

                            // Unknown case
                            default:
                                Debug.LogWarningFormat("Unrecognized account item: {0}", itemId);
                                break;
                        }

                        // Valid account items are also recorded in inventory. isUpdateOccurring
                        // stays false in this case, so OnInventoryUpdated is not raised, but the
                        // success event still fires.
                        if (isItemValid_AccountItem)
                        {
                            // Lastly, mark the item as owned in the user's inventory
                            AddUserItemIfNotOwned(UserItemType.AccountItem, itemId);
                            Debug.LogFormat("Granted account item {0}", itemId);

                            isItemValid = true;
                        }
                        break;

                    // HacktoberTrick
                    case (int)UserItemType.HacktoberTrick:
                        AddUserItemIfNotOwned(UserItemType.Character, 73);  // Hacky
                        AddUserItemIfNotOwned(UserItemType.Pet, 51);        // Pumpkin Bagger

                        // 2000 + 5000 adds 7000 town points.
                        UpdateCurrency(CurrencyType.TownPoints, 2000 + 5000);

                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;

                    // HacktoberTreat
                    case (int)UserItemType.HacktoberTreat:
                    // HacktoberTreat and HacktoberSpooks grant exactly the same set.
                    // HacktoberTrick's two items are part of it, so a Trick redeem followed by a
                    // Treat redeem adds only the missing items.
                    case (int)UserItemType.HacktoberSpooks:
                        AddUserItemIfNotOwned(UserItemType.Character, 73);  // Hacky
                        AddUserItemIfNotOwned(UserItemType.Pet, 51);        // Pumpkin Bagger
                        AddUserItemIfNotOwned(UserItemType.Character, 74);  // Ghosty
                        AddUserItemIfNotOwned(UserItemType.Pet, 0);         // Pet Rat

                        UpdateCurrency(CurrencyType.TownPoints, (800000 - 1));

                        isUpdateOccurring = true;
                        isItemValid = true;
                        break;
                }

                // Success is reported only for recognised item types. A successful redeem of a
                // type with no case here raises neither the success event nor the inventory event.
                if (isItemValid)
                {
                    RaiseOnRedeemSucceeded(itemType, itemId, message.AdditionalValues);
                }

            } // try

            catch (Exception ex)
            {
                // Only the exception message is logged. Earlier grants from the failing case stay
                // applied.
                Debug.LogErrorFormat("Exception processing redeem: ItemType: ({0}) ItemId: ({1}). Inner Exception: {2}", itemType, itemId, ex.Message);
            }
        }
        else if (message.Result == RedeemResult.Failed || message.Result == RedeemResult.AlreadyUsed)
        {
            // Failed and AlreadyUsed are forwarded. Any other result that is not Success raises no
            // event at all.
            RaiseOnRedeemFailed(message.Result);
        }

        // Checked outside the success branch, but the flag can only be set inside it.
        if (isUpdateOccurring)
        {
            RaiseOnInventoryUpdated();
        }
    }

    // Cauldron

    protected void OnServerCauldronStatus(BaseMessage baseMessage)
    {
        CauldronStatusMessage message = (CauldronStatusMessage)baseMessage;

        // If cauldron awards exist, add them to the user's inventory
        bool isUpdateOccurring = false;
        // A null or empty award list raises nothing.
        if (message.Awards != null && message.Awards.Count > 0)
        {
            // Need to process this as a copy in case the user receives more cauldron awards while we process
            var cauldronAwards = new List<ProductItem>(message.Awards);

            Debug.LogFormat("Awards: {0}", cauldronAwards.Count);

            foreach (ProductItem award in cauldronAwards)
            {
                Debug.LogFormat("  > Award Type ({0}) ID ({1}) Quantity ({2})", award.Type, award.Id, award.Quantity);
                // Each award has its own try, so one bad award is logged and the rest are still
                // applied. If an earlier award already set isUpdateOccurring, the event still
                // fires.
                try
                {
                    switch (award.Type)
                    {
                        // Character, Background, House, Pet
                        case (int)UserItemType.Character:
                        case (int)UserItemType.House:
                        case (int)UserItemType.Background:
                        case (int)UserItemType.DeathAnimation:
                        case (int)UserItemType.LobbyIcon:
                        case (int)UserItemType.Pet:
                            // Single-ownership types use the award's type directly as the
                            // UserItemType and ignore its quantity.
                            AddUserItemIfNotOwned((UserItemType)award.Type, award.Id);
                            isUpdateOccurring = true;
                            break;

                        // Pack
                        case (int)UserItemType.Pack:
                            AddUserItemIfNotOwned(UserItemType.Pack, award.Id);
                            isUpdateOccurring = true;
                            break;

                        // Scroll
                        case (int)UserItemType.Scroll:
                            // Stackable awards add the award's Quantity to the existing stack.
                            inventory_.AddItem(UserItemType.Scroll, award.Id, award.Quantity);
                            isUpdateOccurring = true;
                            break;

                        // Taunt
                        case (int)UserItemType.Taunt:
                            inventory_.AddItem(UserItemType.Taunt, award.Id, award.Quantity);
                            isUpdateOccurring = true;
                            break;

                        // Currency
                        case (int)UserItemType.Currency:
                            // Currency and achievement awards are recognised but change nothing
                            // here, and unknown types drop through the switch silently. None of
                            // these set isUpdateOccurring.
                            break;

                        // Achievement
                        case (int)UserItemType.Achievement:
                            break;

                    } // switch
                } // try

                catch (Exception ex)
                {
                    Debug.LogErrorFormat("Exception processing cauldron award into inventory: ItemType: ({0}) ItemId: ({1}). Inner Exception: {2}", award.Type, award.Id, ex.Message);
                }

            } // foreach
        } // if

        // If they received a reward from the server, we need to update the UI accordingly
        if (isUpdateOccurring)
        {
            RaiseOnInventoryUpdated();
        }
    }

    protected void OnLoginResult(BaseMessage msg)
    {
        var information = (LoginResultMessage)msg;

        // A Facebook id with no account is reported as a failed Facebook login and nothing else.
        // The general status event is skipped for it.
        if (information.Status == LoginStatus.FacebookIdNotRegistered)
        {
            RaiseOnFacebookLogin(false);
            return;
        }

        // Success and Authenticating raise nothing here, because in this class login completes
        // only when OnLoadHomePage raises OnLoginCompleted. Every other status goes to
        // OnLoginStatusReceived.
        if (information.Status != LoginStatus.Success && information.Status != LoginStatus.Authenticating)
        {
            RaiseOnLoginStatusReceived(information.Status);
        }
    }

    /// <summary>
    /// Steam user has logged in and we cant find an account to link them to.
    /// </summary>
    /// <param name="msg"></param>
    protected void SteamLoginAccountNotLinked(BaseMessage msg)
    {
        RaiseOnSteamLoginAccountNotLinked();
    }

    // Update user account status
    private void UpdateUserAccountFlag(int itemId, bool status)
    {
        // Maps a product type id to its ownership flag in accountFlags_: status true grants it and
        // false removes it. Unknown ids log a warning and change nothing. The combined item-pack
        // types have no case here.
        switch (itemId)
        {
            // Pack is self-contained
            // Note: Just going to have the common ProductType but could be in UserAccountFlags
            case (int)UserAccountFlags.ProductType.WebPremium:
                accountFlags_.OwnsWebPremium = status;
                break;
            case (int)UserAccountFlags.ProductType.Coven:
                accountFlags_.OwnsCoven = status;
                break;
            case (int)UserAccountFlags.ProductType.Steam:
                accountFlags_.OwnsSteam = status;
                break;

            case (int)UserAccountFlags.ProductType.MobilePremium:
                accountFlags_.OwnsMobilePremium = status;
                break;
            case (int)UserAccountFlags.ProductType.Restricted:
                accountFlags_.IsRestricted = status;
                break;

            // Unknown case
            default:
                Debug.LogWarningFormat("Unrecognized account item: {0}", itemId);
                break;
        }
    }

    private void UpdateCurrency(CurrencyType currencyType, int amountToAdd)
    {
        // Adds to the stored total and raises the new total. Example: 500 town points plus a grant
        // of 2760 stores 3260 and raises OnCurrencyUpdated(TownPoints, 3260). A negative amount
        // lowers the total, with no floor.
        int newCurrencyTotal = UserInfo.CurrencyTotal[currencyType] + amountToAdd;
        UserInfo.CurrencyTotal[currencyType] = newCurrencyTotal; // Performed automatically by RaiseOnCurrencyUpdated for the API request, but performing here for Inventory UI (notifier check)
        RaiseOnCurrencyUpdated(currencyType, newCurrencyTotal);
    }

    private void AddUserItemIfNotOwned(UserItemType itemType, int itemId)
    {
        // Guards single-ownership items, so a grant of something already owned leaves its count
        // unchanged. Stackable types call inventory_.AddItem directly instead.
        if (!inventory_.OwnsItem(itemType, itemId))
        {
            inventory_.AddItem(itemType, itemId); // Updated to belong to inventory's structure
        }
    }

    /// <summary>
    /// Add an achievement to the list of ids if not exists.
    /// </summary>
    /// <param name="achievementId"></param>
    private void AddAchievementIfNotOwned(int achievementId)
    {
        // A List.Contains check keeps duplicates out. Unlike HandleServerOnEarnedAchievements,
        // this raises no event.
        if (!earnedAchievements_.Contains(achievementId))
        {
            earnedAchievements_.Add(achievementId);
            // NOTE: Levels do not need a RaiseOn hook at this time.
        }
    }

    // Currency

    protected void HandleServerUpdateMeritPoints(BaseMessage msg)
    {
        var message = (UpdateMeritPointsMessage)msg;
        // Server updates carry absolute totals and overwrite the stored value, unlike
        // UpdateCurrency, which adds an amount. The same holds for town points below.
        UserInfo.CurrencyTotal[CurrencyType.MeritPoints] = message.MeritPoints;
        RaiseOnCurrencyUpdated(CurrencyType.MeritPoints, message.MeritPoints);

    }

    protected void HandleServerUpdateTownPoints(BaseMessage msg)
    {
        var message = (UpdateTownPointsMessage)msg;
        UserInfo.CurrencyTotal[CurrencyType.TownPoints] = message.TownPoints;
        RaiseOnCurrencyUpdated(CurrencyType.TownPoints, message.TownPoints);
    }

    // Inventory

    protected void OnPurchasedCharacters(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.Character,
            ((PurchasedCharactersMessage)msg).characters);
    }

    protected void OnPurchasedBackgrounds(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.Background,
            ((PurchasedBackgroundsMessage)msg).backgrounds);
    }

    protected void OnPurchasedPets(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.Pet,
            ((PurchasedPetsMessage)msg).pets);
    }

    protected void OnPurchasedPacks(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.Pack,
            ((PurchasedPacksMessage)msg).packs);
    }

    protected void OnPurchasedHouses(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.House,
            ((PurchasedHousesMessage)msg).houses);
    }

    protected void OnPurchasedScrolls(BaseMessage msg)
    {
        // Stackable scrolls take the message's collection whole, replacing counts rather than
        // merging them. Taunts and tickets are handled the same way, and none of these handlers
        // raises an event.
        inventory_[UserItemType.Scroll] = ((PurchasedScrollsMessage)msg).scrolls;
    }

    protected void OnPurchasedDeathAnimations(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.DeathAnimation,
            ((PurchasedDeathAnimationsMessage)msg).deathAnimations);
    }

    protected void OnPurchasedLobbyIcons(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.LobbyIcon,
            ((PurchasedLobbyIconsMessage)msg).lobbyIcons);
    }

    protected void OnPurchasedTaunts(BaseMessage msg)
    {
        inventory_[UserItemType.Taunt] = ((PurchasedTauntsMessage)msg).taunts;
    }

    protected void OnPurchasedAccountItems(BaseMessage msg)
    {
        SetSinglePurchaseItems(
            UserItemType.AccountItem,
            ((PurchasedAccountItemsMessage)msg).items);
    }

    protected void HandleServerOnTicketsOwned(BaseMessage msg)
    {
        inventory_[UserItemType.Ticket] = ((TicketsOwnedMessage)msg).tickets;
    }

    protected void HandleServerOnPopupTicketInfo(BaseMessage msg)
    {
        var information = (PopupTicketInfoMessage)msg;

        int type = information.TicketType;
        int quantity = information.Quantity;

        // The type and quantity are stored in fields before the event is raised, so the latest
        // popup stays readable after the event.
        currentPopupTicketInfo_ = type;
        currentPopupTicketInfoQuantity_ = quantity;

        RaiseOnPopupTicketInfo(type, quantity);
    }

    // Achievements

    protected void HandleServerOnEarnedAchievements(BaseMessage msg)
    {
        var information = (EarnedAchievementsMessage)msg;

        var count = 0;
        // Only ids not yet held are added, and count records how many were new. Example: holding
        // {1, 2}, a message with {2, 3} adds 3, and count is 1.
        foreach (var achievementId in information.achievements)
        {
            if (!earnedAchievements_.Contains(achievementId))
            {
                earnedAchievements_.Add(achievementId);

                count++;
            }
        }

        if (count > 0)
        {
            // The event fires only when at least one id was new. It receives the message's full
            // list, including ids already held, so the example above raises it with {2, 3}.
            RaiseOnEarnedAchievements(information.achievements);
        }
    }

    protected void OnReferAFriendUpdate(BaseMessage msg)
    {
        var message = (ReferAFriendUpdateMessage)msg;

        // Award types below INVALID count as a real referral: positive town points are added and
        // FriendsReferred goes up by one. Types at or above INVALID skip this but still reach the
        // switch and the popup.
        if (message.awardType < (int)FRIEND_REFERRAL_AWARD_TYPE.INVALID)
        {
            if (message.townpointsAwarded > 0)
            {
                UpdateCurrency(CurrencyType.TownPoints, message.townpointsAwarded);
            }

            var referrals = statistics_.FriendsReferred;
            referrals++;
            statistics_.FriendsReferred = referrals;
        }

        // Three award types also grant a fixed item and raise OnInventoryUpdated at once. Other
        // types grant no item.
        switch (message.awardType)
        {
            // Price messages do not return an article id.  Hard code the displays.
            // Pet Parade
            case (int)FRIEND_REFERRAL_AWARD_TYPE.FRIEND_PET_REWARD:
                AddUserItemIfNotOwned(UserItemType.Pet, 23);
                RaiseOnInventoryUpdated();
                break;
            // Lobby Icon :: Welcome To The Adventure
            case (int)FRIEND_REFERRAL_AWARD_TYPE.FRIEND_LOBBY_REWARD:
                AddUserItemIfNotOwned(UserItemType.LobbyIcon, 9);
                RaiseOnInventoryUpdated();
                break;
            // Lula Wete
            case (int)FRIEND_REFERRAL_AWARD_TYPE.FRIEND_CHARACTER_REWARD:
                AddUserItemIfNotOwned(UserItemType.Character, 34);
                RaiseOnInventoryUpdated();
                break;
        }

        // Display a popup with the results of the message.
        var referAFriendAward = new FriendReferralAward(message.awardType, message.townpointsAwarded);
        // The popup shows 1300 town points whenever the message carried less than 1. This changes
        // only the popup object, not the currency total.
        if (referAFriendAward.TownPointsAwarded < 1)
        {
            referAFriendAward.TownPointsAwarded = 1300;
        }

        currentFriendReferralAward_ = null;
        if (referAFriendAward != null)
        {
            currentFriendReferralAward_ = referAFriendAward;
        }

        RaiseOnReferAFriendPopup(referAFriendAward);
    }

    // Name Change

    /// <summary>
    /// The server classified this account as needing a name change.
    /// Ex: Spammy Smurf number name changes.
    /// </summary>
    /// <param name="msg"></param>
    protected void HandleServerNameChangeRequired(BaseMessage msg)
    {
        // A false flag in the message is ignored, so it cannot clear an earlier requirement.
        if (((NameChangeRequiredMessage)msg).NameChangeRequired)
        {
            isNameChangeRequired_ = true;
            RaiseOnNameChangeRequired();
        }
    }

    private void HandleServerCheckUsernameResult(BaseMessage msg)
    {
        CheckUsernameResultMessage message = (CheckUsernameResultMessage)msg;
        RaiseOnCheckUsernameResult(message.IsAvailable);
    }

    private void HandleServerNameChangeResult(BaseMessage msg)
    {
        NameChangeResultMessage message = (NameChangeResultMessage)msg;
        if (message.Result == NameChangeResultCode.Success)
        {
            // Other result codes leave UserInfo untouched. Every result, successful or not, is
            // forwarded afterwards.
            userInfo_.Username = requestedNewAccountName_;
            RaiseOnUserInformationChanged(userInfo_);
        }

        RaiseOnNameChangeResult(message.Result);
    }

    // Tutorial Status

    protected void OnTutorialStatus(BaseMessage msg)
    {
    }

    protected void OnScrollConsumed(BaseMessage msg)
    {
        var message = (ScrollConsumedMessage)msg;
        // Each consumption handler removes the item through RemoveItem and then raises
        // OnInventoryUpdated.
        inventory_.RemoveItem(UserItemType.Scroll, message.ScrollId);

        RaiseOnInventoryUpdated();
    }

    protected void OnTauntConsumed(BaseMessage msg)
    {
        var message = (TauntConsumedMessage)msg;
        inventory_.RemoveItem(UserItemType.Taunt, message.TauntId);

        RaiseOnInventoryUpdated();
    }

    protected void HandleServerOnTicketConsumed(BaseMessage msg)
    {
        int tickedId = ((TicketConsumedMessage)msg).ticketId;
        inventory_.RemoveItem(UserItemType.Ticket, tickedId);

        RaiseOnInventoryUpdated();
    }

    private void OnAccountItemConsumed(BaseMessage msg)
    {
        AccountItemConsumedMessage message = (AccountItemConsumedMessage)msg;

        // The Consumed value shows how many where removed.  The remaing is how many left after
        // any stacked items are removed.  This dribles out the loop over the remaining items to
        // stop when any reach 0.
        for (int i = 0; i < message.QuantityConsumed; i++)
        {
            // Removes at most QuantityConsumed times, and only while the held count is above
            // QuantityRemaining, so the local count settles on the server's remainder. Example, if
            // each call removes one unit: holding 5, consumed 2, remaining 3 goes from 5 to 4 to
            // 3. If 3 are already held, nothing is removed.
            var itemQuantity = inventory_.GetOwnedCountOfItem(UserItemType.AccountItem, message.AccountItemId);
            if (itemQuantity > message.QuantityRemaining)
            {
                inventory_.RemoveItem(UserItemType.AccountItem, message.AccountItemId);
            }
        }

        RaiseOnInventoryUpdated();
    }

    protected void OnServerAfterGameScreenData(BaseMessage msg)
    {
        AfterGameScreenDataMessage information = (AfterGameScreenDataMessage)msg;

        EndGameData data = new EndGameData()
        {
            GameModeId = information.GameMode,
            ELOChange = information.ELOChange,
            EndGameTimeSeconds = information.EndGameTimeSeconds,
            GameResult = information.GameResult,
            MeritPointsAwarded = information.MeritPointsAwarded,
            WinningGroup = information.WinningGroup,
            PartyMemberList = information.PlayerList
        };

        // The game mode is looked up in ActiveGameRules, so SetGameRules must have run with rules
        // that contain this mode. The draw check finds the player's entry by the current username
        // and replaces the server's result with Draw when IsDraw says so.
        bool isRanked = ActiveGameRules.GameModes[data.GameModeId].LobbyType == LobbyType.Ranked;

        // Check to see if the user has failed to escape the Lovecraftian/Apocalyptic city in time before or at the same time someone else.
        if (ActiveGameRules.IsDraw(data.WinningGroup, data.GetPlayerInfo(userInfo_.Username).FinalRoleId))
        {
            data.GameResult = EndGameResult.Draw;
        }

        // Only unranked games update the counters locally: GamesPlayed every time, then one of
        // Won, Lost or Drawn. Any other result still counts as played and logs a warning.
        if (!isRanked)
        {
            // Update user statistics
            IncrementStatistic(UserStatisticType.GamesPlayed);
            switch (data.GameResult)
            {
                case EndGameResult.Win:
                    IncrementStatistic(UserStatisticType.GamesWon);
                    break;
                case EndGameResult.Loss:
                    IncrementStatistic(UserStatisticType.GamesLost);
                    break;
                case EndGameResult.Draw:
                    IncrementStatistic(UserStatisticType.GamesDrawn);
                    break;
                default:
                    Debug.LogWarningFormat("Unexpected GameResult: {0}", data.GameResult);
                    break;
            }
        }

        // Trial Expired
        if (IsTrialUser() && statistics_.GamesPlayed + statistics_.GamesDisconnected >= 5)
        {
            // NOTE: This prevents this user from joining a game, but sets a flag so the endgame flow is preserved long enough to see their stats / go through tutorial flow
            AccountFlags.IsTrial = false;
            // The trial check runs after the statistics update, so the game just finished counts
            // toward the five. Example: 4 played and 0 disconnected before an unranked game
            // becomes 5 here, which ends the trial. Only IsTrial is cleared; unlike
            // OnAccountFlags, this path does not set WasTrial.
            trialExpiredThisSession = true;
        }
    }

    // Friend Referral Codes

    protected void OnFriendReferralCodes(BaseMessage msg)
    {
        var message = (ReferralCodesMessage)msg;

        referralCodes = message.referralCodesList;

        RaiseOnReferralCodesUpdated();
    }

    protected void OnFriendReferralFeedback(BaseMessage msg)
    {
        FriendReferralFeedback feedback = ((ReferralFeedbackMessage)msg).Feedback;

        // A null feedback clears the stored feedback and raises nothing. A non-null one is stored
        // and raised.
        currentFriendReferralFeedback_ = null;
        if (feedback != null)
        {
            currentFriendReferralFeedback_ = feedback;
            RaiseOnReferralFeedbackReceived(feedback);
        }
    }

    // User Settings

    public override void SetMusicVolume(float volume)
    {
        // Floats - be safe by rounding to two decimal places
        int newValue = (int)(volume * 100);
        // Volumes are compared as whole hundredths, truncated. A change from 0.504 to 0.509 gives
        // 50 both times and is ignored, while 0.50 to 0.51 counts. The float itself is stored
        // without rounding.
        int oldValue = (int)(settings_.MusicVolume * 100);

        if (oldValue != newValue)
        {
            // Every setter below follows the same order: record the type in changedSettings_,
            // store the value, raise the specific event, then raise OnUserSettingsChanged. An
            // equal value raises nothing. Nothing is persisted until SaveSettings runs.
            changedSettings_.Add(UserSettings.Type.MusicVolume);

            settings_.MusicVolume = volume;
            RaiseOnMusicVolumeSettingChanged(volume);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetSoundEffectsVolume(float volume)
    {
        // Floats - be safe by rounding to two decimal places
        int newValue = (int)(volume * 100);
        int oldValue = (int)(settings_.SoundEffectsVolume * 100);

        if (oldValue != newValue)
        {
            changedSettings_.Add(UserSettings.Type.SoundEffectsVolume);

            settings_.SoundEffectsVolume = volume;
            RaiseOnEffectsVolumeSettingChanged(volume);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetSoundEffectsMuted(bool isMuted)
    {
        if (settings_.SoundEffectsMuted != isMuted)
        {
            changedSettings_.Add(UserSettings.Type.SoundEffectsMuted);

            settings_.SoundEffectsMuted = isMuted;
            RaiseOnEffectsMutedSettingChanged(isMuted);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetMusicMuted(bool isMuted)
    {
        if (settings_.MusicMuted != isMuted)
        {
            changedSettings_.Add(UserSettings.Type.MusicMuted);

            settings_.MusicMuted = isMuted;
            RaiseOnMusicMutedSettingChanged(isMuted);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetPlayerNumbersEnabled(bool isEnabled)
    {
        if (settings_.PlayerNumbersEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.PlayerNumbersEnabled);

            settings_.PlayerNumbersEnabled = isEnabled;
            RaiseOnPlayerNumbersEnabled(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetExtendedPlayerNumbersEnabled(bool isEnabled)
    {
        if (settings_.ExtendedPlayerNumbersEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.ExtendedPlayerNumbersEnabled);

            settings_.ExtendedPlayerNumbersEnabled = isEnabled;
            RaiseOnExtendedPlayerNumbersEnabled(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetChatFilterEnabled(bool isEnabled)
    {
        if (settings_.ChatFilterEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.ChatFilterEnabled);

            settings_.ChatFilterEnabled = isEnabled;
            RaiseOnChatFilterEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetHideCustomizationsEnabled(bool isEnabled)
    {
        if (settings_.HideCustomizationsEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.HideCustomizationsEnabled);

            settings_.HideCustomizationsEnabled = isEnabled;
            RaiseOnHideCustomizationsEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetClassicSkinsOnlyEnabled(bool isEnabled)
    {
        if (settings_.ClassicSkinsOnlyEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.ClassicSkinsOnlyEnabled);

            settings_.ClassicSkinsOnlyEnabled = isEnabled;
            RaiseOnClassicSkinsOnlyEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetHidePetsEnabled(bool isEnabled)
    {
        if (settings_.HidePetsEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.HidePetsEnabled);

            settings_.HidePetsEnabled = isEnabled;
            RaiseOnHidePetsEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetDisplaySteamPromoPopup(bool isEnabled)
    {
        if (settings_.DisplaySteamPromoPopup != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.DisplaySteamPromoPopup);

            settings_.DisplaySteamPromoPopup = isEnabled;
            RaiseOnDisplaySteamPromoPopupSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetQueueLanguage(int language)
    {
        if (settings_.QueueLanguage != language)
        {
            changedSettings_.Add(UserSettings.Type.QueueLanguage);

            settings_.QueueLanguage = language;
            RaiseOnQueueLanguageSettingChanged(language);
            RaiseOnUserSettingsChanged();
        }
    }
    public override void SetUILanguage(int language)
    {
        if (settings_.UILanguage != language)
        {
            changedSettings_.Add(UserSettings.Type.UILanguage);

            settings_.UILanguage = language;
            RaiseOnUILanguageSettingChanged(language);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetTutorialBehavior(int tipBehavior)
    {
        if (settings_.TutorialBehavior != tipBehavior)
        {
            changedSettings_.Add(UserSettings.Type.TutorialBehavior);

            settings_.TutorialBehavior = tipBehavior;
            RaiseOnDisplayTutorialSettingChanged(tipBehavior);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetEnvironmentalEffectsEnabled(bool isEnabled)
    {
        if (settings_.EnvironmentalEffectsEnabled != isEnabled)
        {
            // The enum member is spelled EnvironmentalEFfectsEnabled, and GetSettingsFromLocal,
            // SaveSettings and SaveSettingsLocal use the same spelling. Its name is also part of
            // the PlayerPrefs key.
            changedSettings_.Add(UserSettings.Type.EnvironmentalEFfectsEnabled);

            settings_.EnvironmentalEffectsEnabled = isEnabled;
            RaiseOnEnvironmentalEffectsEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetToasterEnabled(bool isEnabled)
    {
        if (settings_.ToasterEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.ToasterEnabled);

            settings_.ToasterEnabled = isEnabled;
            RaiseOnToasterEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetBugReportingEnabled(bool isEnabled)
    {
        if (settings_.BugReportingEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.BugReportingEnabled);

            settings_.BugReportingEnabled = isEnabled;
            RaiseOnBugReportingEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetVSyncEnabled(bool isEnabled)
    {
        if (settings_.VSyncEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.VSyncEnabled);

            settings_.VSyncEnabled = isEnabled;
            RaiseOnVSyncEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetAntiAlias(int value)
    {
        if (settings_.AntiAliasing != value)
        {
            changedSettings_.Add(UserSettings.Type.AntiAliasing);

            settings_.AntiAliasing = value;
            RaiseOnAntiAliasSettingChanged(value);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetAutoexpandEnabled(bool isEnabled)
    {
        if (settings_.AutoexpandEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.AutoexpandEnabled);

            settings_.AutoexpandEnabled = isEnabled;
            RaiseOnAutoexpandEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    public override void SetPlayerLogEnabled(bool isEnabled)
    {
        if (settings_.PlayerLogEnabled != isEnabled)
        {
            changedSettings_.Add(UserSettings.Type.PlayerLogEnabled);

            settings_.PlayerLogEnabled = isEnabled;
            RaiseOnPlayerLogEnabledSettingChanged(isEnabled);
            RaiseOnUserSettingsChanged();
        }
    }

    private void UpdateSettingsFromLocal()
    {
        // Runs only when logged in. It pulls each PlayerPrefs value that differs over the server's
        // settings and saves at once, which sends those values to the server. Before login, server
        // settings are left as received.
        if (isLoggedIn_)
        {
            GetSettingsFromLocal();
            SaveSettings();
        }
    }

    private void GetSettingsFromLocal()
    {
        // Each PlayerPrefs key is KEY_PREFIX plus the enum member's name, so renaming a
        // UserSettings.Type member leaves its stored value behind. Missing keys are skipped and
        // the current value kept. Present keys go through the public setters, which record the
        // change and raise events.
        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.MusicVolume))
        {
            float localMusicVolume = PlayerPrefs.GetFloat(KEY_PREFIX + UserSettings.Type.MusicVolume);

            // Uses the same hundredths comparison as SetMusicVolume, so tiny float differences
            // between PlayerPrefs and the server do not count as a change.
            if (((int)(settings_.MusicVolume * 100)) != (int)(localMusicVolume * 100))
            {
                SetMusicVolume(localMusicVolume);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.SoundEffectsVolume))
        {
            float localSoundEffectsVolume = PlayerPrefs.GetFloat(KEY_PREFIX + UserSettings.Type.SoundEffectsVolume);

            if (((int)(settings_.SoundEffectsVolume * 100)) != (int)(localSoundEffectsVolume * 100))
            {
                SetSoundEffectsVolume(localSoundEffectsVolume);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.MusicMuted))
        {
            // Booleans are stored as ints. Convert.ToBoolean treats any nonzero value as true, and
            // SaveSettingsLocal writes 1 or 0.
            bool localMusicMuted = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.MusicMuted));

            if (settings_.MusicMuted != localMusicMuted)
            {
                SetMusicMuted(localMusicMuted);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.SoundEffectsMuted))
        {
            bool localSoundEffectsMuted = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.SoundEffectsMuted));

            if (settings_.SoundEffectsMuted != localSoundEffectsMuted)
            {
                SetSoundEffectsMuted(localSoundEffectsMuted);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.PlayerNumbersEnabled))
        {
            bool localPlayerNumEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.PlayerNumbersEnabled));

            if (settings_.PlayerNumbersEnabled != localPlayerNumEnabled)
            {
                SetPlayerNumbersEnabled(localPlayerNumEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ExtendedPlayerNumbersEnabled))
        {
            bool localPlayerNumEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ExtendedPlayerNumbersEnabled));

            if (settings_.ExtendedPlayerNumbersEnabled != localPlayerNumEnabled)
            {
                SetExtendedPlayerNumbersEnabled(localPlayerNumEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ChatFilterEnabled))
        {
            bool localChatEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ChatFilterEnabled));

            if (settings_.ChatFilterEnabled != localChatEnabled)
            {
                SetChatFilterEnabled(localChatEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ClassicSkinsOnlyEnabled))
        {
            bool localCusEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ClassicSkinsOnlyEnabled));

            if (settings_.ClassicSkinsOnlyEnabled != localCusEnabled)
            {
                SetClassicSkinsOnlyEnabled(localCusEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.HidePetsEnabled))
        {
            bool localHidePetsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.HidePetsEnabled));

            if (settings_.HidePetsEnabled != localHidePetsEnabled)
            {
                SetHidePetsEnabled(localHidePetsEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.DisplaySteamPromoPopup))
        {
            bool localDisplaySteamPromoPopup = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.DisplaySteamPromoPopup));

            if (settings_.DisplaySteamPromoPopup != localDisplaySteamPromoPopup)
            {
                SetDisplaySteamPromoPopup(localDisplaySteamPromoPopup);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.HideCustomizationsEnabled))
        {
            bool localHideCosEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.HideCustomizationsEnabled));

            if (settings_.HideCustomizationsEnabled != localHideCosEnabled)
            {
                SetHideCustomizationsEnabled(localHideCosEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.TutorialBehavior))
        {
            int localTipBehavior = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.TutorialBehavior);

            if (settings_.TutorialBehavior != localTipBehavior)
            {
                SetTutorialBehavior(localTipBehavior);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.QueueLanguage))
        {
            int localQueueLanguage = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage);

            if (settings_.QueueLanguage != localQueueLanguage)
            {
                SetQueueLanguage(localQueueLanguage);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.UILanguage))
        {
            int localUILanguage = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.UILanguage);

            if (settings_.UILanguage != localUILanguage)
            {
                SetUILanguage(localUILanguage);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.EnvironmentalEFfectsEnabled))
        {
            bool localEffectsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.EnvironmentalEFfectsEnabled));

            if (settings_.EnvironmentalEffectsEnabled != localEffectsEnabled)
            {
                SetEnvironmentalEffectsEnabled(localEffectsEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ToasterEnabled))
        {
            bool localToasterEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ToasterEnabled));

            if (settings_.ToasterEnabled != localToasterEnabled)
            {
                SetToasterEnabled(localToasterEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.BugReportingEnabled))
        {
            bool localBugReportingEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.BugReportingEnabled));

            if (settings_.BugReportingEnabled != localBugReportingEnabled)
            {
                SetBugReportingEnabled(localBugReportingEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.VSyncEnabled))
        {
            bool localVSyncEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.VSyncEnabled));

            if (settings_.VSyncEnabled != localVSyncEnabled)
            {
                SetVSyncEnabled(localVSyncEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.AntiAliasing))
        {
            int localAntiAlias = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.AntiAliasing);

            if (settings_.AntiAliasing != localAntiAlias)
            {
                SetAntiAlias(localAntiAlias);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.AutoexpandEnabled))
        {
            bool localAutoexpandEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.AutoexpandEnabled));

            if (settings_.AutoexpandEnabled != localAutoexpandEnabled)
            {
                SetAutoexpandEnabled(localAutoexpandEnabled);
            }
        }

        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.PlayerLogEnabled))
        {
            bool localPlayerLogEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.PlayerLogEnabled));

            if (settings_.PlayerLogEnabled != localPlayerLogEnabled)
            {
                SetPlayerLogEnabled(localPlayerLogEnabled);
            }
        }
    }

    // Permission Level

    public override PermissionLevel CurrentBrand
    {
        get => brand_; set
        {
            // An equal value raises nothing. Only a real change updates brand_ and raises
            // OnBrandChanged with the new level.
            if (value != brand_)
            {
                brand_ = value;
                RaiseOnBrandChanged(brand_);
            }
        }
    }

    public override bool HasEnoughCurrencyForPurchase(CommonItemData data, CurrencyType currencyType, int quantity = 1)
    {
        bool hasEnough = false;

        if (data != null)
        {
            // A currency missing from CurrencyTotal counts as 0, so any positive price then fails
            // the check.
            int currencyToCheck = 0;

            if(UserInfo.CurrencyTotal.ContainsKey(currencyType))
            {
                currencyToCheck = UserInfo.CurrencyTotal[currencyType];
            }

            // Town points are checked against PaidCurrency and merit points against FreeCurrency,
            // each multiplied by quantity. Example: PaidCurrency 300 with quantity 2 needs 600
            // town points, so 599 returns false. Other currency types, and null data, return false
            // with a warning.
            switch (currencyType)
            {
                case CurrencyType.TownPoints:
                    hasEnough = data.PaidCurrency * quantity <= currencyToCheck;
                    break;
                case CurrencyType.MeritPoints:
                    hasEnough = data.FreeCurrency * quantity <= currencyToCheck;
                    break;
                default:
                    Debug.LogWarningFormat("Invalid Currency Type {0}", currencyType);
                    break;
            }
        }
        else
        {
            Debug.LogWarningFormat("CommonItemData was null.");
        }

        return hasEnough;
    }

	public override bool IsMaxOwned(Category category, CategoryType categoryType, int id)
	{
		bool isMaxOwned = false; 
		// A MaxQuantity of 0 or less means no limit, so the method returns false without looking
		// at the inventory.
		if (category.MaxQuantity > 0)
		{
            UserItemType itemType = ConvertShopCategoryTypeToUserItemType(categoryType);
            if (itemType != UserItemType.Undefined)
            {
                // Ordinary items compare the owned count with the limit: with MaxQuantity 1 and
                // one owned, the result is true. Account products read ownership flags from
                // AccountFlags instead of the inventory.
                if (categoryType != CategoryType.Account)
                {
                    if (Inventory.GetOwnedCountOfItem(itemType, id) >= category.MaxQuantity)
                    {
                        isMaxOwned = true;
                    }
                }
                else
                {
                    switch (id)
                    {
                        // Reserved (Internal testing for MOBL-993)
                        case 0:
                            isMaxOwned = false;
                            break;
                        
                        // Web Premium
                        case (int)UserAccountFlags.ProductType.WebPremium:
                            isMaxOwned = AccountFlags.OwnsWebPremium;
                            break;

                        // Coven
                        case (int)UserAccountFlags.ProductType.Coven:
                            isMaxOwned = AccountFlags.OwnsCoven;
                            break;

                        // Steam
                        case (int)UserAccountFlags.ProductType.Steam:
                            isMaxOwned = AccountFlags.OwnsSteam;
                            break;

                        // Web premium itempack (combination - can only own once, even though the two items can be bought separately)
                        // Note: Verified this is OK for the LongTermContent check since we will always be Restricted users for these flags
                        case (int)UserAccountFlags.ProductType.WebPremiumItemPack:
                            // The combined pack counts as owned when either of its parts is owned,
                            // so owning one part also blocks the pack.
                            isMaxOwned = AccountFlags.OwnsCoven || AccountFlags.OwnsWebPremium;
                            break;

                        // Mobile Premium
                        case (int)UserAccountFlags.ProductType.MobilePremium:
                            isMaxOwned = AccountFlags.OwnsMobilePremium;
                            break;

                        // Mobile premium itempack (combination - can only own once, even though the two items can be bought separately)
                        // Note: Verified this is OK for the LongTermContent check since we will always be Restricted users for these flags
                        case (int)UserAccountFlags.ProductType.MobilePremiumItemPack:
                            isMaxOwned = AccountFlags.OwnsCoven || AccountFlags.OwnsMobilePremium;
                            break;

                        default:
                            // Unknown account ids log a warning and are reported as not maxed.
                            Debug.LogWarningFormat("Unrecognized UserAccountFlag type: {0}", id);
                            break;
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat("Unable to convert Shop CategoryType {0} to a UserItemType.", categoryType);
            }
        }
		return isMaxOwned;
	}

    // Permissions

    /// <summary>
    /// There are two forms of Premium User - Either Web or Mobile Based.
    /// </summary>
    /// <returns></returns>
    public override bool IsPremiumUser()
    {
        // Steam ownership also counts as premium here, although IsSteamPremiumUser reports it on
        // its own. Coven ownership does not make a user premium in this check.
        return AccountFlags.OwnsWebPremium || AccountFlags.OwnsMobilePremium || AccountFlags.OwnsSteam;
    }

    /// <summary>
    /// Steam owned purchase with no time played conditions.
    /// </summary>
    /// <returns></returns>
    public override bool IsSteamPremiumUser()
    {
        return AccountFlags.OwnsSteam;
    }

    /// <summary>
    /// Premium User From Web Purchase - This has a time limit.
    /// </summary>
    /// <returns></returns>
    public override bool IsWebPremiumUser()
    {
        return AccountFlags.OwnsWebPremium;
    }

    /// <summary>
    /// Premium User from Mobile Purchase.
    /// </summary>
    /// <returns></returns>
    public override bool IsMobilePremiumUser()
    {
        return AccountFlags.OwnsMobilePremium;
    }

    /// <summary>
    /// A Restricted user is one which has not played 5 games in the service.
    /// </summary>
    /// <returns></returns>
    public override bool IsRestrictedUser()
    {
        return AccountFlags.IsRestricted;
    }

    /// <summary>
    /// Trial users have to fulfull the same requirements as Restricted users.
    /// </summary>
    /// <returns></returns>
    public override bool IsTrialUser()
    {
        return AccountFlags.IsTrial;
    }

    public override bool WasTrialUser()
    {
        return AccountFlags.WasTrial;
    }

    public override bool TrialExpiredThisSession()
    {
        return trialExpiredThisSession;
    }

    public override UserItemType ConvertShopCategoryTypeToUserItemType(CategoryType categoryType)
    {
        // Undefined is the only failure value, and callers such as IsMaxOwned check for it.
        // DailyDeal has no item type and joins unknown categories in the default branch.
        switch (categoryType)
        {
            case CategoryType.Account:
                return UserItemType.AccountItem;
            case CategoryType.Background:
                return UserItemType.Background;
            case CategoryType.Character:
                return UserItemType.Character;
            case CategoryType.DeathAnimation:
                return UserItemType.DeathAnimation;
            case CategoryType.House:
                return UserItemType.House;
            case CategoryType.LobbyIcon:
                return UserItemType.LobbyIcon;
            case CategoryType.Pack:
                return UserItemType.Pack;
            case CategoryType.Pet:
                return UserItemType.Pet;
            case CategoryType.Potion:
                return UserItemType.Potion;
            case CategoryType.Scroll:
                return UserItemType.Scroll;
            case CategoryType.Taunt:
                return UserItemType.Taunt;
            case CategoryType.TownPoints:
                return UserItemType.Currency;

            case CategoryType.DailyDeal:
            default:
                Debug.LogWarningFormat("Unrecognized Shop.CategoryType: {0}", categoryType);
                return UserItemType.Undefined;
        }
    }

    public override void CheckUserNameAvailability(string username)
    {
        networkService_.SendMessage(new Client.Home.CheckUsernameMessage(username));
    }

    public override void ChangeUserName(string username)
    {
        // This only sends the request. Set RequestedNewAccountName first, because
        // HandleServerNameChangeResult takes the new name from there on success.
        networkService_.SendMessage(new Client.Home.NameChangeMessage(username));
    }

    public override void AnswerCaptcha(string answer)
    {
        // The server's verdict arrives in HandleServerCaptchaResult, which updates the failure
        // count.
        networkService_.SendMessage(new Client.Global.CaptchaAnswerMessage(answer));
    }

    public override void RegisterWebUser(string username, string password, string email, string referer)
    {
        // Registration uses the same one-shot connect-then-send handler as the login methods, so
        // it works without an open connection.
        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            networkService_.SendMessage(new Client.Global.RegisterAccountMessage(username, password, email, referer));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void RegisterSteamUser(string username, string password, string email, string referer, string steamId, string steamAuthTicket)
    {
        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            // The Steam id and auth ticket fill the platform slots of RegisterAccountMessage,
            // tagged with PlatformType.Steam. RegisterFacebookUser passes its Facebook values in
            // the same slots.
            networkService_.SendMessage(
                new Client.Global.RegisterAccountMessage(
                    username,
                    password,
                    email,
                    referer,
                    steamId,
                    steamAuthTicket,
                    Client.Global.RegisterAccountMessage.PlatformType.Steam));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void RegisterFacebookUser(string username, string password, string email, string referer, string facebookId, string facebookAuthToken)
    {

        Action handler = null;
        handler = () =>
        {     // lambda to send message upon connection
            networkService_.SendMessage(
                new Client.Global.RegisterAccountMessage(
                    username,
                    password,
                    email,
                    referer,
                    facebookId,
                    facebookAuthToken,
                    Client.Global.RegisterAccountMessage.PlatformType.Facebook));
            networkService_.OnConnected -= handler;
        };
        networkService_.OnConnected += handler;

        networkService_.Connect();
    }

    public override void LinkSteamUser(string steamAuthTicket)
    {
        Logger.LogFormat("Linking Steam User. SteamToken {0}", "******");
        // Sent on the current connection without Connect. This overload carries only the ticket,
        // while the other overload also sends account credentials.
        networkService_.SendMessage(new Client.Home.SteamHomeLinkAccountMessage(steamAuthTicket));
    }

    public override void LinkSteamUser(string username, string password, string steamAuthTicket)
    {
        Logger.LogFormat("Linking Steam User. username: {0}, password: ******, SteamToken {1}", username, "******");
        networkService_.SendMessage(new Client.Login.SteamLinkAccount(username, password, steamAuthTicket));

    }

    public override void LinkFacebookUser(string username, string password, string facebookId, string facebookAuthToken)
    {
    }

    public override void NotifySharedWinToFacebook()
    {
        networkService_.SendMessage(new Client.Home.FBWinShareMessage());
    }

    public override void NotifySharedAchievementToFacebook()
    {
        networkService_.SendMessage(new Client.Home.FBAchievementShareMessage());
    }

    public override void SaveSettings()
    {
        // When logged in, pending changes go to the server where applicable, then to PlayerPrefs,
        // and the set is cleared. When logged out, changes go only to PlayerPrefs and stay
        // pending, so the first logged-in save sends them.
        if (isLoggedIn_)
        {
            if (changedSettings_.Count > 0)
            {
                foreach (UserSettings.Type type in changedSettings_)
                {
                    switch (type)
                    {
                        case UserSettings.Type.MusicMuted:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.MusicMuted));
                            break;
                        case UserSettings.Type.SoundEffectsMuted:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.SoundEffectsMuted));
                            break;
                        case UserSettings.Type.MusicVolume:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.MusicVolume));
                            break;
                        case UserSettings.Type.SoundEffectsVolume:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.SoundEffectsVolume));
                            break;
                        case UserSettings.Type.ChatFilterEnabled:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.ChatFilterEnabled));
                            break;
                        case UserSettings.Type.ClassicSkinsOnlyEnabled:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.ClassicSkinsOnlyEnabled));
                            break;
                        case UserSettings.Type.HidePetsEnabled:
                            // The server is sent the negation of HidePetsEnabled, and of
                            // HideCustomizationsEnabled below, while SaveSettingsLocal writes the
                            // plain value. Any change to either side has to keep this inversion.
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.HidePetsEnabled == false));
                            break;
                        case UserSettings.Type.HideCustomizationsEnabled:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.HideCustomizationsEnabled == false));
                            break;
                        case UserSettings.Type.DisplaySteamPromoPopup:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.DisplaySteamPromoPopup));
                            break;
                        case UserSettings.Type.TutorialBehavior:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.TutorialBehavior));
                            break;
                        case UserSettings.Type.QueueLanguage:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.QueueLanguage));
                            break;
                        case UserSettings.Type.UILanguage:
                            networkService_.SendMessage(new Client.Home.AccountSettingMessage(type, Settings.UILanguage));
                            break;
                        case UserSettings.Type.EnvironmentalEFfectsEnabled:
                        // These types are device-only: they reach PlayerPrefs through
                        // SaveSettingsLocal but are not sent to the server.
                        case UserSettings.Type.BugReportingEnabled:
                        case UserSettings.Type.PlayerNumbersEnabled:
                        case UserSettings.Type.VSyncEnabled:
                        case UserSettings.Type.AntiAliasing:
                        case UserSettings.Type.ToasterEnabled:
                        case UserSettings.Type.ExtendedPlayerNumbersEnabled:
                        case UserSettings.Type.AutoexpandEnabled:
                        case UserSettings.Type.PlayerLogEnabled:
                            // These settings are not saved on the server
                            break;
                        default:
                            Debug.LogWarningFormat("Saving Setting {0} is not implemented.", type);
                            break;
                    }

                }

                // SaveSettingsLocal reads changedSettings_, so it must run before the Clear below,
                // or nothing would be written locally.
                SaveSettingsLocal();
                changedSettings_.Clear();
            }
        }
        else
        {
            // if not logged in settings need to be saved locally
            SaveSettingsLocal();
        }
    }

    private void SaveSettingsLocal()
    {
        // With no pending changes, nothing is written and PlayerPrefs.Save is not called.
        if (changedSettings_.Count > 0)
        {
            foreach (UserSettings.Type type in changedSettings_)
            {
                switch (type)
                {
                    case UserSettings.Type.MusicMuted:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.MusicMuted, Settings.MusicMuted == true ? 1 : 0);
                        break;
                    case UserSettings.Type.SoundEffectsMuted:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.SoundEffectsMuted, Settings.SoundEffectsMuted == true ? 1 : 0);
                        break;
                    case UserSettings.Type.MusicVolume:
                        PlayerPrefs.SetFloat(KEY_PREFIX + UserSettings.Type.MusicVolume, Settings.MusicVolume);
                        break;
                    case UserSettings.Type.SoundEffectsVolume:
                        PlayerPrefs.SetFloat(KEY_PREFIX + UserSettings.Type.SoundEffectsVolume, Settings.SoundEffectsVolume);
                        break;
                    case UserSettings.Type.PlayerNumbersEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.PlayerNumbersEnabled, Settings.PlayerNumbersEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.ExtendedPlayerNumbersEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.ExtendedPlayerNumbersEnabled, Settings.ExtendedPlayerNumbersEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.ChatFilterEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.ChatFilterEnabled, Settings.ChatFilterEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.ClassicSkinsOnlyEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.ClassicSkinsOnlyEnabled, Settings.ClassicSkinsOnlyEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.HidePetsEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.HidePetsEnabled, Settings.HidePetsEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.DisplaySteamPromoPopup:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.DisplaySteamPromoPopup, Settings.DisplaySteamPromoPopup == true ? 1 : 0);
                        break;
                    case UserSettings.Type.HideCustomizationsEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.HideCustomizationsEnabled, Settings.HideCustomizationsEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.TutorialBehavior:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.TutorialBehavior, Settings.TutorialBehavior);
                        break;
                    case UserSettings.Type.QueueLanguage:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage, Settings.QueueLanguage);
                        break;
                    case UserSettings.Type.UILanguage:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.UILanguage, Settings.UILanguage);
                        break;
                    case UserSettings.Type.EnvironmentalEFfectsEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.EnvironmentalEFfectsEnabled, Settings.EnvironmentalEffectsEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.ToasterEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.ToasterEnabled, Settings.ToasterEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.BugReportingEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.BugReportingEnabled, Settings.BugReportingEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.VSyncEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.VSyncEnabled, Settings.VSyncEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.AntiAliasing:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.AntiAliasing, Settings.AntiAliasing);
                        break;
                    case UserSettings.Type.AutoexpandEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.AutoexpandEnabled, Settings.AutoexpandEnabled == true ? 1 : 0);
                        break;
                    case UserSettings.Type.PlayerLogEnabled:
                        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.PlayerLogEnabled, Settings.PlayerLogEnabled == true ? 1 : 0);
                        break;
                    default:
                        Debug.LogWarningFormat("Saving Setting {0} is not implemented.", type);
                        break;
                }
            }

            Debug.Log("Saving PlayerPrefs to local storage.");
            // PlayerPrefs.Save writes all the values set above to storage in one call after the
            // loop.
            PlayerPrefs.Save();
        }
    }

    public override void SaveSelections()
    {
        // Sends the whole local selection set. RemoteSelections is not updated here, so it keeps
        // the last server copy until the next SelectionSettings message.
        if (userSelections_ != null)
        {
            networkService_.SendMessage(new Client.Home.SendCustomizationSettingsMessage(userSelections_));
        }
    }

    private void IncrementStatistic(UserStatisticType statisticType)
    {
        // Counters are increased in place on statistics_, and the next UserStatistics message
        // replaces them. Unknown statistic types only log a warning.
        switch (statisticType)
        {
            case UserStatisticType.GamesPlayed:
                ++statistics_.GamesPlayed;
                break;
            case UserStatisticType.GamesWon:
                ++statistics_.GamesWon;
                break;
            case UserStatisticType.GamesLost:
                ++statistics_.GamesLost;
                break;
            case UserStatisticType.GamesDrawn:
                ++statistics_.GamesDrawn;
                break;
            case UserStatisticType.GamesDisconnected:
                ++statistics_.GamesDisconnected;
                break;
            default:
                Debug.LogWarningFormat("Unhandled UserStatisticType: {0}", statisticType);
                break;
        }
    }
}
