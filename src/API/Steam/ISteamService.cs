/*
 * Defines the base contract for the Steam integration: subclasses supply the Steamworks client,
 * Update and Destroy, store-page navigation, auth tickets, achievements, DLC ownership, cloud
 * checks and link or prepurchase popups, while the base holds the state they report through.
 * Subclasses record the outcome of client startup in the protected init fields, which callers read
 * through LastSteamInitStatus and LastSteamInitException. They also set the public IsInitialized,
 * IsSupported and CurrentSteamLinkStatus fields, which other code such as SteamStore checks before
 * acting. UI code subscribes to the three public delegates, and subclasses fire them through the
 * protected Raise helpers.
 */
using Facepunch.Steamworks;

public abstract class ISteamService
{
    /// <summary>
    /// The private enums below give every member an explicit value, so each name keeps a fixed
    /// integer code when cast to or from int.
    /// </summary>
    private enum SteamAuth
    {
        AUTH_OK = 0,
        AUTH_InvalidTicket = 1,
        AUTH_DuplicateRequest = 2,
        AUTH_InvalidVersion = 3,
        AUTH_GameMismatch = 4,
        AUTH_ExpiredTicket = 5
    }

    /// <summary>
    /// None (0) is both the enum default and the starting value of m_lastSteamInitStatus, so it
    /// means no outcome has been recorded yet; the three Failed values separate an invalid client,
    /// a null client and a thrown exception.
    /// </summary>
    public enum SteamInitStatus
    {
        None = 0,
        Success = 1,
        FailedClientInvalid = 2,
        FailedClientNull	= 3,
        FailedClientException = 4,
    }

    private enum SteamLicense
    {
        LICENSE_HasLicense = 0,
        LICENSE_DoesNotHaveLicense = 1,
        LICENSE_NoAuth = 2
    }

    /// <summary>
    /// Public so callers can compare against CurrentSteamLinkStatus, which reads NotInitialized (0)
    /// until a subclass assigns it.
    /// </summary>
    public enum SteamLinkStatus
    {
        NotInitialized = 0,
        Linked = 1,
        MustLink = 2,
        PleaseLink = 3,
        PurchaseSentToServer = 4
    }

    private enum SteamResponse
    {
        RESPONSE_OnUserStatsReceived = 0,
        RESPONSE_OnUserStatsStored = 1,
        RESPONSE_OnAchievementStored = 2,
        RESPONSE_OnGlobalStatsReceived = 3,
        RESPONSE_OnFindLeaderboard = 4,
        RESPONSE_OnUploadLeaderboardScore = 5,
        RESPONSE_OnDownloadLeaderboardEntries = 6,
        RESPONSE_OnGameOverlayActivated = 7,
        RESPONSE_OnFileShared = 8,
        RESPONSE_OnUGCDownload = 9,
        RESPONSE_OnPublishWorkshopFile = 10,
        RESPONSE_OnDeletePublishedFile = 11,
        RESPONSE_OnGetPublishedFileDetails = 12,
        RESPONSE_OnEnumerateUserPublishedFiles = 13,
        RESPONSE_OnEnumeratePublishedWorkshopFiles = 14,
        RESPONSE_OnEnumerateUserSubscribedFiles = 15,
        RESPONSE_OnEnumerateUserSharedWorkshopFiles = 16,
        RESPONSE_OnEnumeratePublishedFilesByUserAction = 17,
        RESPONSE_OnCommitPublishedFileUpdate = 18,
        RESPONSE_OnSubscribePublishedFile = 19,
        RESPONSE_OnUnsubscribePublishedFile = 20,
        RESPONSE_OnGetPublishedItemVoteDetails = 21,
        RESPONSE_OnGetUserPublishedItemVoteDetails = 22,
        RESPONSE_OnUpdateUserPublishedItemVote = 23,
        RESPONSE_OnSetUserPublishedFileAction = 24,
        RESPONSE_OnGetAuthSessionTicketResponse = 25,
        RESPONSE_OnValidateAuthTicketResponse = 26,
        RESPONSE_OnDLCInstalled = 27,
        RESPONSE_OnMicroTxnAuthorizationResponse = 28,
    }

    /// <summary>
    /// Values start at 1, so a default or zero-initialized SteamResults matches no named member;
    /// test for RESULT_OK rather than for zero.
    /// </summary>
    private enum SteamResults
    {
        RESULT_OK = 1,
        RESULT_Fail = 2,
        RESULT_NoConnection = 3,
        RESULT_NoConnectionRetry = 4,
        RESULT_InvalidPassword = 5,
        RESULT_LoggedInElsewhere = 6,
        RESULT_InvalidProtocolVer = 7,
        RESULT_InvalidParam = 8,
        RESULT_FileNotFound = 9,
        RESULT_Busy = 10,
        RESULT_InvalidState = 11,
        RESULT_InvalidName = 12,
        RESULT_InvalidEmail = 13,
        RESULT_DuplicateName = 14,
        RESULT_AccessDenied = 15,
        RESULT_Timeout = 16,
        RESULT_Banned = 17,
        RESULT_AccountNotFound = 18,
        RESULT_InvalidSteamID = 19,
        RESULT_ServiceUnavailable = 20,
        RESULT_NotLoggedOn = 21,
        RESULT_Pending = 22,
        RESULT_EncryptionFailure = 23,
        RESULT_InsufficientPrivilege = 24,
        RESULT_LimitExceeded = 25,
        RESULT_Revoked = 26,
        RESULT_Expired = 27,
        RESULT_AlreadyRedeemed = 28,
        RESULT_DuplicateRequest = 29,
        RESULT_AlreadyOwned = 30,
        RESULT_IPNotFound = 31,
        RESULT_PersistFailed = 32,
        RESULT_LockingFailed = 33,
        RESULT_LogonSessionReplaced = 34,
        RESULT_ConnectFailed = 35,
        RESULT_HandshakeFailed = 36,
        RESULT_IOFailure = 37,
        RESULT_RemoteDisconnect = 38,
        RESULT_ShoppingCartNotFound = 39,
        RESULT_Blocked = 40,
        RESULT_Ignored = 41,
        RESULT_NoMatch = 42,
        RESULT_AccountDisabled = 43,
        RESULT_ServiceReadOnly = 44,
        RESULT_AccountNotFeatured = 45,
        RESULT_AdministratorOK = 46,
        RESULT_ContentVersion = 47,
        RESULT_TryAnotherCM = 48,
        RESULT_PasswordRequiredToKickSession = 49,
        RESULT_AlreadyLoggedInElsewhere = 50,
        RESULT_Suspended = 51,
        RESULT_Cancelled = 52,
        RESULT_DataCorruption = 53,
        RESULT_DiskFull = 54,
        RESULT_RemoteCallFailed = 55,
        RESULT_PasswordUnset = 56,
        RESULT_ExternalAccountUnlinked = 57,
        RESULT_PSNTicketInvalid = 58,
        RESULT_ExternalAccountAlreadyLinked = 59,
        RESULT_RemoteFileConflict = 60,
        RESULT_IllegalPassword = 61,
        RESULT_SameAsPreviousValue = 62,
        RESULT_AccountLogonDenied = 63,
        RESULT_CannotUseOldPassword = 64,
        RESULT_InvalidLoginAuthCode = 65,
        RESULT_AccountLogonDeniedNoMail = 66,
        RESULT_HardwareNotCapableOfIPT = 67,
        RESULT_IPTInitError = 68,
        RESULT_ParentalControlRestricted = 69,
        RESULT_FacebookQueryError = 70,
        RESULT_ExpiredLoginAuthCode = 71,
        RESULT_IPLoginRestrictionFailed = 72,
        RESULT_AccountLockedDown = 73,
        RESULT_AccountLogonDeniedVerifiedEmailRequired = 74,
        RESULT_NoMatchingURL = 75,
        RESULT_BadResponse = 76,
        RESULT_RequirePasswordReEntry = 77,
        RESULT_ValueOutOfRange = 78
    }

    private enum SteamSession
    {
        SESSION_OK = 0,
        SESSION_UserNotConnectedToSteam = 1,
        SESSION_NoLicenseOrExpired = 2,
        SESSION_VACBanned = 3,
        SESSION_LoggedInElseWhere = 4,
        SESSION_VACCheckTimedOut = 5,
        SESSION_AuthTicketCanceled = 6,
        SESSION_AuthTicketInvalidAlreadyUsed = 7,
        SESSION_AuthTicketInvalid = 8,
    }

    public const int AUTHTICKET_Invalid = 0;

    public const int APP_ID = 334230;

    public const int DLC_ID = 626470;

    /// <summary>
    /// Plain public fields that default to false; SteamStore.PurchaseProduct refuses to buy unless
    /// both IsSupported and IsInitialized are true.
    /// </summary>
    public bool IsInitialized;

    public bool IsSupported;

    public SteamLinkStatus CurrentSteamLinkStatus;

    // If not-successful, the client didn't initialize and we don't want to send link to server
    protected SteamInitStatus m_lastSteamInitStatus = SteamInitStatus.None;

    // Last exception received from initialization
    protected string m_lastSteamInitException;

    /// <summary>
    /// Each delegate starts as an empty lambda so the Raise helpers can invoke it without a null
    /// check; add handlers with += because plain assignment replaces the no-op and every other
    /// handler, and assigning null would make the matching Raise helper throw
    /// NullReferenceException.
    /// </summary>
    public System.Action OnSteamTransactionCancelled = () => { };
    public System.Action<bool> OnShowSteamLinkPopup = (ignoreSuppress) => { };
    public System.Action<int> OnShowSteamPrepurchasePopup = (flag) => { };

    /// <summary>
    /// SteamStore.PurchaseProduct treats a null Client as an uninitialized store and fails the
    /// purchase instead of using it.
    /// </summary>
    public abstract Facepunch.Steamworks.Client Client { get; }

    public abstract void Update();
    public abstract void Destroy();

    public abstract void ShowSteamStoreAppPage();
    public abstract void ShowSteamDLCStoreAppPage();
    public abstract string GetAuthTicket();

    /// <summary>
    /// Marked obsolete with the error flag, so any call to it fails to compile, yet it stays
    /// abstract and every subclass must still override it.
    /// </summary>
    [System.Obsolete("Please use PlayerPrefs instead.", true)]
    public abstract void SaveSettingsToSteamCloud();

    [System.Obsolete("Please use PlayerPrefs instead.", true)]
    public abstract void GetSettingsFromSteamCloud();

    public abstract void GrantSteamAchievement(string achievementSteamID, bool apply = true);

    public abstract bool IsCovenDLCOwned();
    public abstract ulong GetUserSteamID();

    public abstract bool IsCloudEnabledForApp();

    public abstract void ShowSteamLinkPopup(bool ignoreSuppress);

    public abstract void ShowSteamPrepurchasePopup(int flag);

    // The Initialize status of the Steam Client
    public SteamInitStatus LastSteamInitStatus { get { return m_lastSteamInitStatus; } }

    // The exception received from the steam client
    public string LastSteamInitException { get { return m_lastSteamInitException; } }

    /// <summary>
    /// The delegate fields are public, but these protected wrappers give subclasses one named place
    /// to fire each notification, passing the argument through unchanged.
    /// </summary>
    protected void RaiseOnSteamTransactionCancelled()
    {
        OnSteamTransactionCancelled();
    }

    protected void RaiseOnShowSteamLinkPopup(bool ignoreSuppress)
    {
        OnShowSteamLinkPopup(ignoreSuppress);
    }

    protected void RaiseOnShowSteamPrepurchasePopup(int flag)
    {
        OnShowSteamPrepurchasePopup(flag);
    }
}
