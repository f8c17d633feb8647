/*
 * Abstract base for the user and account service. It groups events by area (settings, account
 * information, login, name change and brand, inventory, captcha). Each event starts as an empty
 * delegate and is fired by a matching Raise method, which is protected except for the two redeem
 * raisers. Abstract properties expose state the subclass owns, such as settings, statistics,
 * inventory and flags. Abstract Set, Login, Register and Link methods take requests, and the base
 * never connects them to the events. A few concrete properties store the latest referral award,
 * referral feedback and ticket popup values with plain get and set.
 */
using System;
using System.Collections.Generic;

public abstract class IUserService
{

    #region Settings
    /// <summary>
    /// Each settings event hands its handlers the new value; the empty delegate initializer makes
    /// raising with no subscribers a no-op rather than a NullReferenceException.
    /// </summary>
    public event Action<float> OnMusicVolumeSettingChanged = delegate { };
    public event Action<float> OnEffectsVolumeSettingChanged = delegate { };
    public event Action<bool> OnMusicMutedSettingChanged = delegate { };
    public event Action<bool> OnEffectsMutedSettingChanged = delegate { };
    /// <summary>
    /// These two are public Action fields rather than events, so any code can invoke them or
    /// overwrite them with =, dropping earlier subscribers; a null assignment makes
    /// RaiseOnPlayerNumbersEnabled or RaiseOnExtendedPlayerNumbersEnabled throw.
    /// </summary>
    public Action<bool> OnPlayerNumbersEnabledSettingChanged = delegate { };
    public Action<bool> OnExtendedPlayerNumbersEnabledSettingChanged = delegate { };
    public event Action<bool> OnChatFilterEnabledSettingChanged = delegate { };
    public event Action<bool> OnHideCustomizationsEnabledSettingChanged = delegate { };
    public event Action<bool> OnClassicSkinsOnlyEnabledSettingChanged = delegate { };
    public event Action<bool> OnHidePetsEnabledSettingChanged = delegate { };
    public event Action<bool> OnDisplaySteamPromoPopupSettingChanged = delegate { };
    public event Action<int> OnQueueLanguageSettingChanged = delegate { };
    public event Action<int> OnUILanguageSettingChanged = delegate { };
    public event Action<int> OnDisplayTutorialSettingChanged = delegate { };
    public event Action<bool> OnEnvironmentalEffectsEnabledSettingChanged = delegate { };
    public event Action<bool> OnToasterEnabledSettingChanged = delegate { };
    public event Action<bool> OnBugReportingEnabledSettingChanged = delegate { };
    public event Action<bool> OnVSyncEnabledSettingChanged = delegate { };
    public event Action<int> OnAntiAliasSettingChanged = delegate { };
    public event Action<bool> OnAutoexpandEnabledSettingChanged = delegate { };
    public event Action<bool> OnPlayerLogEnabledSettingChanged = delegate { };
    /// <summary>
    /// Every Raise method here invokes its delegate synchronously on the calling thread; handlers
    /// run in subscription order, and an exception in one skips the later handlers and propagates
    /// out of the Raise call.
    /// </summary>
    protected void RaiseOnMusicVolumeSettingChanged(float volume)
    {
        OnMusicVolumeSettingChanged(volume);
    }
    protected void RaiseOnEffectsVolumeSettingChanged(float volume)
    {
        OnEffectsVolumeSettingChanged(volume);
    }
    protected void RaiseOnMusicMutedSettingChanged(bool isMuted)
    {
        OnMusicMutedSettingChanged(isMuted);
    }
    protected void RaiseOnEffectsMutedSettingChanged(bool isMuted)
    {
        OnEffectsMutedSettingChanged(isMuted);
    }
    /// <summary>
    /// Despite the shorter name, this fires OnPlayerNumbersEnabledSettingChanged.
    /// </summary>
    protected void RaiseOnPlayerNumbersEnabled(bool isEnabled)
    {
        OnPlayerNumbersEnabledSettingChanged(isEnabled);
    }

    protected void RaiseOnExtendedPlayerNumbersEnabled(bool isEnabled)
    {
        OnExtendedPlayerNumbersEnabledSettingChanged(isEnabled);
    }

    protected void RaiseOnChatFilterEnabledSettingChanged(bool isEnabled)
    {
        OnChatFilterEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnHideCustomizationsEnabledSettingChanged(bool isEnabled)
    {
        OnHideCustomizationsEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnClassicSkinsOnlyEnabledSettingChanged(bool isEnabled)
    {
        OnClassicSkinsOnlyEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnHidePetsEnabledSettingChanged(bool isEnabled)
    {
        OnHidePetsEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnDisplaySteamPromoPopupSettingChanged(bool isEnabled)
    {
        OnDisplaySteamPromoPopupSettingChanged(isEnabled);
    }
    /// <summary>
    /// Language codes pass through as plain ints with no range check, so handlers receive whatever
    /// value the subclass supplies.
    /// </summary>
    protected void RaiseOnQueueLanguageSettingChanged(int language)
    {
        OnQueueLanguageSettingChanged(language);
    }
    protected void RaiseOnUILanguageSettingChanged(int language)
    {
        OnUILanguageSettingChanged(language);
    }
    /// <summary>
    /// Fires OnDisplayTutorialSettingChanged with the tipBehavior value unchanged.
    /// </summary>
    protected void RaiseOnDisplayTutorialSettingChanged(int tipBehavior)
    {
        OnDisplayTutorialSettingChanged(tipBehavior);
    }
    protected void RaiseOnEnvironmentalEffectsEnabledSettingChanged(bool isEnabled)
    {
        OnEnvironmentalEffectsEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnToasterEnabledSettingChanged(bool isEnabled)
    {
        OnToasterEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnBugReportingEnabledSettingChanged(bool isEnabled)
    {
        OnBugReportingEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnVSyncEnabledSettingChanged(bool isEnabled)
    {
        OnVSyncEnabledSettingChanged(isEnabled);
    }
    /// <summary>
    /// The anti-alias value is forwarded unchecked; handlers must cope with any int.
    /// </summary>
    protected void RaiseOnAntiAliasSettingChanged(int value)
    {
        OnAntiAliasSettingChanged(value);
    }
    protected void RaiseOnAutoexpandEnabledSettingChanged(bool isEnabled)
    {
        OnAutoexpandEnabledSettingChanged(isEnabled);
    }
    protected void RaiseOnPlayerLogEnabledSettingChanged(bool isEnabled)
    {
        OnPlayerLogEnabledSettingChanged(isEnabled);
    }
    #endregion
    #region AccountInformation
    /// <summary>
    /// Account events: some carry the updated object or value, while the settings ones carry
    /// nothing, so their handlers read Settings or UserInfo themselves.
    /// </summary>
    public event Action OnUserSettingsInformationReceived = delegate { };
    public event Action OnUserSettingsChanged = delegate { };
    public event Action<UserInformation> OnUserInformationChanged = delegate { };
    public event Action<UserAccountFlags> OnAccountFlagsChanged = delegate { };
    /// <summary>
    /// Identifies one server flag by int index together with its new bool value.
    /// </summary>
    public event Action<int,bool> OnServerFlagChanged = delegate { };
    public event Action<RankedInformation> OnRankedInformationChanged = delegate { };
    public event Action<RegistrationStatus> OnRegistrationStatus = delegate { };
    public event Action<LinkingFailure> OnLinkingFailed = delegate { };
    public event Action OnAccountCreationSucceeded = delegate { };
    /// <summary>
    /// Raising OnAccountCreationSucceeded does not raise this one or the reverse; a subclass that
    /// wants both announced must call both Raise methods.
    /// </summary>
    public event Action OnAccountCreationOrLinkingSucceeded = delegate { };

    protected void RaiseOnUserSettingsInformationReceived()
    {
        OnUserSettingsInformationReceived();
    }
    protected void RaiseOnUserSettingsChanged()
    {
        OnUserSettingsChanged();
    }
    protected void RaiseOnUserInformationChanged(UserInformation info)
    {
        OnUserInformationChanged(info);
    }
    protected void RaiseOnAccountFlagsChanged(UserAccountFlags flags)
    {
        OnAccountFlagsChanged(flags);
    }
    protected void RaiseOnServerFlagChanged(int index, bool value)
    {
        OnServerFlagChanged(index, value);
    }
    protected void RaiseOnRankedInformationChanged(RankedInformation info)
    {
        OnRankedInformationChanged(info);
    }
    protected void RaiseOnRegistrationStatus(RegistrationStatus status)
    {
        OnRegistrationStatus(status);
    }
    /// <summary>
    /// Fires OnLinkingFailed, whose name differs from this method's.
    /// </summary>
    protected void RaiseOnLinkingFailure(LinkingFailure reason)
    {
        OnLinkingFailed(reason);
    }
    protected void RaiseOnAccountCreationSucceeded()
    {
        OnAccountCreationSucceeded();
    }
    /// <summary>
    /// Fires OnAccountCreationOrLinkingSucceeded, whose name differs from this method's.
    /// </summary>
    protected void RaiseOnSuccessfulAccountCreationOrLinking()
    {
        OnAccountCreationOrLinkingSucceeded();
    }

    /// <summary>
    /// Get-only abstract state; the base class never reads these, so the subclass decides how each
    /// is stored and when it changes.
    /// </summary>
    public abstract int CaptchaMaxTries { get; }
    public abstract string CaptchaActiveQuestion { get; }
    public abstract UserSettings Settings { get; }
    public abstract UserStatistics Statistics { get; }
    public abstract UserInformation UserInfo { get; }
    public abstract UserAccountFlags AccountFlags { get; }
    public abstract UserServerFlags ServerFlags { get; }
    /// <summary>
    /// Ranked information is keyed by int; RaiseOnRankedInformationChanged passes a single entry
    /// and does not update this map.
    /// </summary>
    public abstract Dictionary<int, RankedInformation> RankedInfoMap { get; }
    public abstract List<int> EarnedAchievements { get; }
    public abstract UserInventory Inventory { get; }
    public abstract UserSelections Selections { get; }
    public abstract UserSelections RemoteSelections { get; }
    public abstract List<int> ActiveGameModes { get; }

    /// <summary>
    /// The base does not link the Set methods to the Changed events above; whether a Set call
    /// raises its event is up to the subclass.
    /// </summary>
    public abstract void SetMusicVolume(float volume);
    public abstract void SetSoundEffectsVolume(float volume);
    public abstract void SetMusicMuted(bool isMuted);
    public abstract void SetSoundEffectsMuted(bool isMuted);

    public abstract void SetPlayerNumbersEnabled(bool isEnabled);
    public abstract void SetExtendedPlayerNumbersEnabled(bool isEnabled);
    public abstract void SetChatFilterEnabled(bool isEnabled);
    public abstract void SetHideCustomizationsEnabled(bool isEnabled);
    public abstract void SetClassicSkinsOnlyEnabled(bool isEnabled);
    public abstract void SetHidePetsEnabled(bool isEnabled);
    public abstract void SetDisplaySteamPromoPopup(bool isEnabled);
    public abstract void SetQueueLanguage(int language);
    public abstract void SetUILanguage(int language);
    /// <summary>
    /// Abstract, separate from the concrete ActiveGameRules field below; the base does not make one
    /// update the other.
    /// </summary>
    public abstract void SetGameRules(GameRules gameRules);
    public abstract void SetTutorialBehavior(int tipBehavior);

    public abstract void SetEnvironmentalEffectsEnabled(bool isEnabled);
    public abstract void SetToasterEnabled(bool isEnabled);
    public abstract void SetBugReportingEnabled(bool isEnabled);
    public abstract void SetVSyncEnabled(bool isEnabled);
    public abstract void SetAntiAlias(int value);
    public abstract void SetAutoexpandEnabled(bool isEnabled);
    public abstract void SetPlayerLogEnabled(bool isEnabled);
    #endregion

    /// <summary>
    /// The setter is abstract and the base raises OnBrandChanged only through RaiseOnBrandChanged,
    /// so setting this raises nothing unless the subclass does so.
    /// </summary>
    public abstract PermissionLevel CurrentBrand { get; set; }
    #region Username Change
    public abstract int DailyBonusWinTimeRemaining { get; set; }
    public abstract bool IsAccountFlagsReceived { get; }
    public abstract bool IsNameChangeRequired { get; set; }
    public abstract string RequestedNewAccountName { get; set; }
    public abstract List<FriendReferral> ReferralCodes { get; }
    #endregion

    #region Login
    /// <summary>
    /// Login events: the Facebook and Steam ones carry a bool result, and the failure ones carry a
    /// reason string.
    /// </summary>
    public event Action<LoginStatus> OnLoginStatusReceived = delegate { };
    public event Action OnLoginCompleted = delegate { };
    public event Action<bool> OnFacebookLogin = delegate { };
    public event Action<bool> OnSteamLogin = delegate { };
    public event Action OnSteamLoginAccountNotLinked = delegate { };
    public event Action<string> OnLoginFailed = delegate { };
    public event Action<string> OnSendMessageToServerFailed = delegate { };
    /// <summary>
    /// Arguments arrive in the order status, suspensionTime, reason, directText; three are ints, so
    /// swapping them compiles but silently changes meaning.
    /// </summary>
    public event Action<int, int, int, string> OnConnectionStatusReceived = delegate { };
    public event Action<FriendReferralAward> OnReferAFriendPopup = delegate { };

    protected void RaiseOnLoginStatusReceived(LoginStatus status)
    {
        OnLoginStatusReceived(status);
    }
    protected void RaiseOnLoginCompleted()
    {
        OnLoginCompleted();
    }
    protected void RaiseOnFacebookLogin(bool result)
    {
        OnFacebookLogin(result);
    }
    protected void RaiseOnSteamLogin(bool result)
    {
        OnSteamLogin(result);
    }
    protected void RaiseOnSteamLoginAccountNotLinked()
    {
        OnSteamLoginAccountNotLinked();
    }
    protected void RaiseOnLoginFailed(string reason)
    {
        OnLoginFailed(reason);
    }
    protected void RaiseOnSendMessageToServerFailed(string reason)
    {
        OnSendMessageToServerFailed(reason);
    }
    /// <summary>
    /// Forwards its four parameters positionally to OnConnectionStatusReceived; keep this order
    /// matched to the event's subscribers.
    /// </summary>
    protected void RaiseOnConnectionStatus(int status, int suspensionTime, int reason, string directText)
    {
        OnConnectionStatusReceived(status, suspensionTime, reason, directText);
    }
    protected void RaiseOnReferAFriendPopup(FriendReferralAward friendReferralAward)
    {
        OnReferAFriendPopup(friendReferralAward);
    }
    #endregion

    #region Connection Status
    /// <summary>
    /// Despite the region name, these are name-change, bonus-time, brand and game-mode events.
    /// </summary>
    public event Action OnNameChangeRequired = delegate { };
    public event Action<bool> OnCheckUsernameResult = delegate { };
    public event Action<NameChangeResultCode> OnNameChangeResult = delegate { };
    public event Action<int> OnLastBonusWinTimeChanged = delegate { };
    public event Action<PermissionLevel> OnBrandChanged = delegate { };
    public event Action OnActiveGameModesChanged = delegate { };

    protected void RaiseOnNameChangeRequired()
    {
        OnNameChangeRequired();
    }
    protected void RaiseOnCheckUsernameResult(bool isAvailable)
    {
        OnCheckUsernameResult(isAvailable);
    }
    protected void RaiseOnNameChangeResult(NameChangeResultCode result)
    {
        OnNameChangeResult(result);
    }
    protected void RaiseOnLastBonusWinTimeChanged(int seconds)
    {
        OnLastBonusWinTimeChanged(seconds);
    }
    protected void RaiseOnBrandChanged(PermissionLevel brand)
    {
        OnBrandChanged(brand);
    }
    protected void RaiseOnActiveGameModesChanged()
    {
        OnActiveGameModesChanged();
    }
    #endregion

    #region Inventory
    /// <summary>
    /// Inventory, currency and referral events; OnRedeemSucceeded, OnRedeemFailed and
    /// OnCurrencyUpdated are public Action fields, not events, so outside code can invoke or
    /// replace them.
    /// </summary>
    public event Action<ProductPurchaseResult> OnInventoryUpdatedWithPurchaseResult = delegate { };
    public event Action OnInventoryUpdated = delegate { };
    public Action<int, int, List<string>> OnRedeemSucceeded = delegate { };
    public Action<RedeemResult> OnRedeemFailed = delegate { };
    public Action<CurrencyType, int> OnCurrencyUpdated = delegate { };
    public event Action OnFriendReferralCodesUpdated = delegate { };
    public event Action<FriendReferralFeedback> OnFriendReferralFeedbackReceived = delegate { };
    public event Action<int, int> OnPopupTicketInfo = delegate { };
    public event Action<List<int>> OnEarnedAchievements = delegate { };

    protected void RaiseOnInventoryUpdatedWithPurchaseResult(ProductPurchaseResult result)
    {
        OnInventoryUpdatedWithPurchaseResult(result);
    }
    protected void RaiseOnInventoryUpdated()
    {
        OnInventoryUpdated();
    }
    /// <summary>
    /// Public, unlike the other Raise methods, so code outside a subclass can fire the redeem
    /// result.
    /// </summary>
    public void RaiseOnRedeemSucceeded(int itemType, int itemId, List<string> additionalValues)
    {
        OnRedeemSucceeded(itemType, itemId, additionalValues);
    }
    public void RaiseOnRedeemFailed(RedeemResult result)
    {
        OnRedeemFailed(result);
    }
    protected void RaiseOnCurrencyUpdated(CurrencyType currencyType, int currencyAmount)
    {
        OnCurrencyUpdated(currencyType, currencyAmount);
    }
    protected void RaiseOnReferralCodesUpdated()
    {
        OnFriendReferralCodesUpdated();
    }
    protected void RaiseOnReferralFeedbackReceived(FriendReferralFeedback feedback)
    {
        OnFriendReferralFeedbackReceived(feedback);
    }
    protected void RaiseOnPopupTicketInfo(int ticketType, int quantity)
    {
        OnPopupTicketInfo(ticketType, quantity);
    }
    /// <summary>
    /// Passes the list itself to handlers; the base does not copy it or update EarnedAchievements.
    /// </summary>
    protected void RaiseOnEarnedAchievements(List<int> achievements)
    {
        OnEarnedAchievements(achievements);
    }

    /// <summary>
    /// Plain storage: setting it raises nothing, and RaiseOnReferAFriendPopup does not store its
    /// argument here, so the two match only if the subclass sets both.
    /// </summary>
    protected FriendReferralAward currentFriendReferralAward_;
    public FriendReferralAward CurrentFriendReferralAward
    {
        get
        {
            return currentFriendReferralAward_;
        }
        set
        {
            currentFriendReferralAward_ = value;
        }
    }

    /// <summary>
    /// Same pattern as the award: RaiseOnReferralFeedbackReceived does not write this property.
    /// </summary>
    protected FriendReferralFeedback currentFriendReferralFeedback_;
    public FriendReferralFeedback CurrentFriendReferralFeedback 
    {
        get
        {
            return currentFriendReferralFeedback_;
        }
        set
        {
            currentFriendReferralFeedback_ = value;
        }
    }

    /// <summary>
    /// Together with CurrentPopupTicketInfoQuantity, this mirrors RaiseOnPopupTicketInfo's
    /// ticketType and quantity, but both start at 0 and change only when assigned.
    /// </summary>
    protected int currentPopupTicketInfo_;
    public int CurrentPopupTicketInfo
    {
        get
        {
            return currentPopupTicketInfo_;
        }
        set
        {
            currentPopupTicketInfo_ = value;
        }
    }

    protected int currentPopupTicketInfoQuantity_;
    public int CurrentPopupTicketInfoQuantity
    {
        get
        {
            return currentPopupTicketInfoQuantity_;
        }
        set
        {
            currentPopupTicketInfoQuantity_ = value;
        }
    }

    /// <summary>
    /// Starts as a fresh GameRules and is a public field, so any code can replace the instance.
    /// </summary>
    public GameRules ActiveGameRules = new GameRules();
    #endregion

    #region Action Methods
    /// <summary>
    /// Abstract with a setter; the base raises no event when it changes.
    /// </summary>
    public abstract bool IsLoggedIn { get; set; }
    public abstract void Login(string username, string password, Client.LoginType loginType, int buildId, string steamId = "");
    public abstract void LoginViaFacebook(string facebookId, string facebookToken, Client.LoginType type, int buildId);
    public abstract void LoginViaSteamUsername(ulong steam_id, string username, string password, Client.LoginType loginType, int buildId);
    public abstract void LoginViaSteamIdAndAuthTicket(ulong steam_id, string ticket, Client.LoginType loginType, int buildId);
    
    public abstract void RequestReferralCodes();

    /// <summary>
    /// quantity defaults to 1, so a call without it asks about a single item.
    /// </summary>
    public abstract bool HasEnoughCurrencyForPurchase(Shop.CommonItemData data, CurrencyType currencyType, int quantity = 1);
    public abstract bool IsMaxOwned(Shop.Category category, Shop.CategoryType categoryType, int id);
    public abstract bool IsPremiumUser();
    public abstract bool IsWebPremiumUser();
    public abstract bool IsSteamPremiumUser();
    public abstract bool IsMobilePremiumUser();
    public abstract bool IsRestrictedUser();
    public abstract bool IsTrialUser();
    public abstract bool WasTrialUser();
    public abstract bool TrialExpiredThisSession();

    public abstract UserItemType ConvertShopCategoryTypeToUserItemType(Shop.CategoryType categoryType);
    #endregion

    #region Username Change
    public abstract void CheckUserNameAvailability(string username);
    public abstract void ChangeUserName(string username);
    #endregion

    #region Human Verification
    /// <summary>
    /// Captcha flow: OnCaptchaQuestion delivers the question text, and AnswerCaptcha takes the
    /// reply.
    /// </summary>
    public event Action<string> OnCaptchaQuestion = delegate { };
    public event Action<bool, int> OnCaptchaResult = delegate { };
    protected void RaiseOnCaptchaQuestion(string question)
    {
        OnCaptchaQuestion(question);
    }
    /// <summary>
    /// failureCount is forwarded as-is; the base does not compare it with CaptchaMaxTries.
    /// </summary>
    protected void RaiseOnCaptchaResult(bool status, int failureCount)
    {
        OnCaptchaResult(status, failureCount);
    }
    public abstract void AnswerCaptcha(string answer);
    #endregion

    #region Connect Account
    public abstract void RegisterWebUser(string username, string password, string email, string referer);
    public abstract void RegisterSteamUser(string username, string password, string email, string referer, string steamId, string steamAuthTicket);
    public abstract void RegisterFacebookUser(string username, string password, string email, string referer, string facebookId, string facebookAuthToken);
    /// <summary>
    /// The two overloads differ only by whether username and password come with the ticket; a call
    /// with one string argument resolves to this one.
    /// </summary>
    public abstract void LinkSteamUser(string steamAuthTicket);
    public abstract void LinkSteamUser(string username, string password, string steamAuthTicket);
    public abstract void LinkFacebookUser(string username, string password, string facebookId, string facebookAuthToken);
    
    public abstract void NotifySharedWinToFacebook();
    public abstract void NotifySharedAchievementToFacebook();
    #endregion

    /// <summary>
    /// The base never calls these, and the Set methods above do not call them here either;
    /// persisting is left to the subclass.
    /// </summary>
    public abstract void SaveSettings();
    public abstract void SaveSelections();
}
