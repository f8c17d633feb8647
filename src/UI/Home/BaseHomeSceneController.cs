/*
 * Drives the home scene's UI. It switches between groups of view objects and reacts to service
 * events (party, ranked queue, cauldron cooldown, purchases, redemption, referrals, captcha, ad
 * tickets) by updating labels and opening dialogs or popups. Start shows the first view, waits for
 * service initialization, subscribes handlers on the global services and replays notifications the
 * services cached before this scene was listening; OnDestroy detaches those service handlers
 * again. ShowView is the hub most paths end in: it hides the previous view's objects, shows the
 * new ones, sets music and the back button, tries to initialize the store and refreshes the
 * cauldron icon. Shared fields remember the active view, the play state, the purchase in progress
 * and the latest instance of each popup, so later events can close or reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.Monetization;
using TMPro;
using Shop;

/// <summary>
/// Inspector-wired scene controller. Every handler reads live state from GlobalServiceLocator
/// rather than keeping copies, except for the view, play state, purchase attempt and popup
/// instances held in fields.
/// </summary>
public class BaseHomeSceneController : UIController
{
    /// <summary>
    /// Scene references assigned in the Inspector. Most are dereferenced without null checks
    /// (CauldronController, GameModeController, FriendsPanelController, BackButton, the timer
    /// labels), so they must be set before Start runs.
    /// </summary>
    [Header("Controllers")]
    public FriendsPanelController FriendsPanelController;
    public HomeScenePopupController PopupController;
    public CauldronViewController CauldronController;
    public CurrencyPanelController CurrencyController;
    public GameModeSelectViewController GameModeController;
    public FriendReferralProfileController friendReferralProfileController;

    [Header("Buttons")]
    public GameObject BackButton;
    public Button FriendsButton;
    public Button NotificationsButton;

    [Header("Rects for Keyboard")]
    public RectTransform FriendsPanel;
    public RectTransform PartyPanel;

    /// <summary>
    /// Popup prefabs. Most are instantiated with CreatePrefab under the first child Canvas when
    /// needed; captcha and name-change popups go under SafeZone instead, and profilePopupPrefab is
    /// used directly without being instantiated.
    /// </summary>
    [Header("Popups")]
    public PurchaseResultPopupController purchaseResultPopup;
    public RedeemResultPopupController redeemResultPopup;
    public ReferAFriendPopupController referAFriendPopup;
    public NameChangePopupController nameChangePopup;
    public CaptchaPopupController captchaPopupPrefab;
    public PremiumPopupController premiumPopupPrefab;
    public RestrictedPopupController restrictedPopupPrefab;
    public RestrictedWithAdsPopupController restrictedWithAdsPopupPrefab;
    public EarnedTicketsPopupController earnedTicketsPopupPrefab;
    public CustomizationProfilePopupController profilePopupPrefab;
    public FriendReferralExplainerPopupController friendReferralExplainerPopupPrefab;
    public XmlAssetPopup xmlAssetPopupPrefab;

    [Header("Other")]
    public RectTransform SafeZone;
    public GameObject AFKDetectorGO;
    public Animator CauldronMenuIconAnimator;

    [Header("Views")]
    public View StartingView;
    /// <summary>
    /// The view currently shown. It starts as None so the first ShowView has nothing to hide unless
    /// ViewStates has an entry for None; it is written only at the end of ShowView.
    /// </summary>
    View activeView = View.None;
    
    /// <summary>
    /// Keys into ViewStates; each value selects one set of GameObjects that ShowView toggles
    /// together.
    /// </summary>
    public enum View
    {
        None,
        Home,
        Customization,
        Cauldron,
        Shop,
        Achievements,
        Statistics,
        GameModeSelect,
        Party
    }

    /// <summary>
    /// One view's objects. ShowView activates or deactivates each entry, going through
    /// HomeViewController.SetActive when the object has that component.
    /// </summary>
    [System.Serializable]
    public class ViewControllerState
    {
        public List<GameObject> Views;
    }
    public List<RectTransform> DynamicPanels;
    /// <summary>
    /// Looked up by View with ContainsKey and the indexer; a view with no entry is simply not
    /// toggled, but ShowView still updates music, back button and activeView for it.
    /// </summary>
    public ViewStateDictionary ViewStates;

    [Header("UI Elements")]
    public TextMeshProUGUI PlayButtonLabel;
    /// <summary>
    /// Shows the countdown for the ranked queue. HandleOnStartRankedQueue seeds its Seconds,
    /// SetPlayButtonMode shows or hides it, and its onTimerFinished triggers a socket check.
    /// </summary>
    public TextTimer RankedQueueTimerLabel;
    public TMProLocalizedTextController DailyBrewLabel;
    public TextTimer CauldronCooldownLabel;

    [Header("Timers")]
    public CauldronActivationTimerController cauldronActivationTimerController;

    [HideInInspector]
    public ShowAdPlacementContent ad;
    
    /// <summary>
    /// Runs as a Unity coroutine: the part before the yield executes on the first frame, the rest
    /// once services report they are initialized, so no service event is subscribed before then.
    /// </summary>
    IEnumerator Start()
    {
        // Replaces the active game state with a fresh GameState only when the service exists and
        // already holds one; a null state is left null.
        if (GlobalServiceLocator.GameService != null && GlobalServiceLocator.GameService.ActiveGameState != null)
        {
            GlobalServiceLocator.GameService.ActiveGameState = new GameState();
        }

        // Setting activeView here also means the later HandleOnPartyStatusChanged(false) and
        // InitializeStore calls compare against StartingView instead of None.
        ShowView(StartingView); // Need this here to support loading socket scripts then parenting their UIs here

        // Wait until the service initialization has finished so we can access its related functions.
        yield return new WaitForServiceInitialization();

        // The AFK detector is switched on only after services are ready.
        AFKDetectorGO.SetActive(true);

        // Clears any party left over from a previous session before the party handlers are
        // attached.
        CleanupParty();
        
        Debug.Log("Initializing HomeSceneController listeners.");
        Application.lowMemory += OnLowMemory;

        GlobalServiceLocator.ApplicationService.OnDisconnected += HandleServerOnDisconnected;
        GlobalServiceLocator.ApplicationService.OnClientConnectionLost += HandleServerOnDisconnected;
        GlobalServiceLocator.UserService.OnSendMessageToServerFailed += HandleServerOnSendMessageToServerFailed;
        GlobalServiceLocator.FriendService.OnUserRejoinedLobbyTooQuickly += HandleOnUserRejoinedLobbyTooQuickly;
        GlobalServiceLocator.FriendService.OnPartyStatusChanged += HandleOnPartyStatusChanged;
        GlobalServiceLocator.FriendService.OnRequestShowNotifications += HandleOnRequestShowNotifications;
        GlobalServiceLocator.FriendService.OnRequestShowChat += HandleOnRequestShowChat;
        // Applies the not-in-party state once by hand so the play button label is correct before
        // any event arrives; with StartingView active, no view change happens unless it is Party,
        // which would switch to StartingView.
        HandleOnPartyStatusChanged(false);

        GlobalServiceLocator.LobbyService.OnStartRankedQueue += HandleOnStartRankedQueue;
        GlobalServiceLocator.LobbyService.OnAcceptRankedPopup += HandleOnAcceptRankedPopup;
        GlobalServiceLocator.LobbyService.OnRankedTimeoutDuration += HandleOnRankedTimeoutDuration;
        GlobalServiceLocator.LobbyService.OnLeaveRankedQueue += HandleOnLeaveRankedQueue;

        GlobalServiceLocator.UserService.OnAccountFlagsChanged += HandleOnAccountFlagsChanged;
        GlobalServiceLocator.ShopService.OnProductPurchaseAttempt += HandleOnProductPurchaseAttempt;
        GlobalServiceLocator.ShopService.OnProductPurchasePending += HandleOnProductPurchasePendingVerification;
        GlobalServiceLocator.ShopService.OnProductPurchaseResult += HandleOnProductPurchaseResult;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedInternal += HandleOnProductPurchaseFailedInternal;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedAtStore += HandleOnProductPurchaseFailedAtStore;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedAtBMGServer += HandleOnProductPurchaseFailedAtBMGServer;
        GlobalServiceLocator.ShopService.OnProductPurchaseAskToBuyPendingApproval += HandleOnProductPurchaseAskToBuyPendingApproval;

        // Steam-only subscriptions. OnDestroy removes them under the same platform check so
        // subscribe and unsubscribe stay paired.
        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            GlobalServiceLocator.SteamService.OnSteamTransactionCancelled += HandleOnPurchaseTransactionCancelledByUser;
            GlobalServiceLocator.UserService.OnLinkingFailed += HandleOnLinkingFailed;
        }

        GlobalServiceLocator.UserService.OnRedeemSucceeded += HandleServerOnRedeemSucceeded;
        GlobalServiceLocator.UserService.OnRedeemFailed += HandleServerOnRedeemFailed;

        FriendsButton.onClick.AddListener(OnFriendsButtonClick);
        NotificationsButton.onClick.AddListener(OnNotificationsButtonClick);

        GlobalServiceLocator.UserService.OnCurrencyUpdated += HandleOnCurrencyUpdated;
        CauldronController.OnCurrencyChanged += HandleOnCauldronCurrencyChanged;

        GlobalServiceLocator.UserService.OnNameChangeRequired += HandleOnNameChangeRequired;
        GlobalServiceLocator.UserService.OnCaptchaQuestion += HandleOnCaptchaQuestion;
        GlobalServiceLocator.UserService.OnReferAFriendPopup += HandleServerOnReferAFriendPopup;
        GlobalServiceLocator.UserService.OnFriendReferralFeedbackReceived += HandleFriendReferralFeedback;

        GlobalServiceLocator.UserService.OnPopupTicketInfo += HandleOnPopupTicketInfo;
        GlobalServiceLocator.ShopService.OnShowPremiumPopup += ShowPremiumPopup;
        GlobalServiceLocator.SteamService.OnShowSteamPrepurchasePopup += ShowSteamPrepurchasePopup;
        GlobalServiceLocator.CauldronService.OnCauldronStatus += HandleCauldronDataReceived;
        // The answer arrives in HandleCauldronDataReceived, which seeds the cooldown timers and
        // the cauldron labels.
        GlobalServiceLocator.CauldronService.RequestCauldronStatus(false);
        ApplicationController.ApplicationContext.InitializeMonitization();
        // Hooks ShowAdResult to the public onShowAdResult action; Update also calls ShowAdResult
        // directly when a local ad result is waiting.
        onShowAdResult += ShowAdResult;

        // The name-change requirement may have been raised before the handler was attached, so it
        // is checked once by hand.
        if (GlobalServiceLocator.UserService.IsNameChangeRequired)
        {
            HandleOnNameChangeRequired();
        }

        // When the ranked queue countdown reaches zero, the socket connection is re-verified.
        RankedQueueTimerLabel.onTimerFinished += () => { GlobalServiceLocator.NetworkService.VerifySocketConnection(); };

        // Shows a captcha question that arrived before the subscription above.
        CheckForActiveCaptcha();

        // First attempt to start the store; it only proceeds if flags are already received and the
        // Home view is showing, otherwise ShowView or HandleOnAccountFlagsChanged retries later.
        InitializeStore();

        // Replays cached notifications. The referral award, referral feedback and ticket handlers
        // each clear their cache, so a notification replayed here is not replayed again; the
        // cached promotion is not cleared here.
        ShowCachedPromo();
        ShowCachedRAFAward();
        ShowCachedRAFFeedback();
        ShowCachedPopupTicketInfo();

        // Trial-expired notice shown on entering the scene in the session where the trial ended.
        if (GlobalServiceLocator.UserService.TrialExpiredThisSession())
        {
            string header = l10n("GUI_TRIAL_OVER_HEADER");
            string body = l10n("GUI_TRIAL_OVER_TEXT");
            ShowDialog(header, body, DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();
        }
    }

    /// <summary>
    /// Set by AdFinished and consumed by Update, which clears it and shows the ad outcome on a
    /// later frame rather than inside the ad callback.
    /// </summary>
    bool m_adResponseReceivedLocally = false;
    /// <summary>
    /// Set when ticket info arrives from the server and reset when a new ad starts; a Finished ad
    /// only gets its own success dialog if this is still false.
    /// </summary>
    bool m_adResponseReceivedFromServer = false;
    ShowResult m_adResult;
    [HideInInspector]
    public Action onShowAdResult = () => { };

    /// <summary>
    /// Polled every frame: hands off a pending ad result and ticks the Steam service.
    /// </summary>
    void Update()
    {
        if (m_adResponseReceivedLocally)
        {
            // Cleared before ShowAdResult so each ad result produces at most one dialog.
            m_adResponseReceivedLocally = false;
            ShowAdResult();
        }

        // The Steam service is updated only once services are ready and Steam is present,
        // supported and initialized; otherwise nothing is ticked.
        if (GlobalServiceLocator.IsReady)
        {
            if (GlobalServiceLocator.SteamService != null && 
                GlobalServiceLocator.SteamService.IsSupported && 
                GlobalServiceLocator.SteamService.IsInitialized)
            {
                GlobalServiceLocator.SteamService.Update();
            }
        }
    }

    void ShowCachedPromo()
    {
        // A non-null current promotion is shown again each time this runs, since it is not cleared
        // here.
        IPromotionService.PromotionDetails promoDetails = GlobalServiceLocator.PromotionsService.CurrentPromotion;
        if (promoDetails != null)
        {
            PopupController.ShowPromotion(promoDetails);
        }
    }
    
    void ShowCachedRAFAward()
    {
        // HandleServerOnReferAFriendPopup sets the cached award to null, so it shows only once.
        FriendReferralAward rafAward = GlobalServiceLocator.UserService.CurrentFriendReferralAward;
        if (rafAward != null)
        {
            HandleServerOnReferAFriendPopup(rafAward);
        }
    }
    
    void ShowCachedRAFFeedback()
    {
        // HandleFriendReferralFeedback nulls the cached feedback after handling it.
        FriendReferralFeedback rafFeedback = GlobalServiceLocator.UserService.CurrentFriendReferralFeedback;
        if (rafFeedback != null)
        {
            HandleFriendReferralFeedback(rafFeedback);
        }
    }

    /// <summary>
    /// A ticket type of 0 (or below) means nothing is cached; ClearCachedPopupTicketInfo writes 0
    /// to both values to mark that.
    /// </summary>
    void ShowCachedPopupTicketInfo()
    {
        int ticketType = GlobalServiceLocator.UserService.CurrentPopupTicketInfo;
        int quantity = GlobalServiceLocator.UserService.CurrentPopupTicketInfoQuantity;

        if (ticketType > 0)
        {
            HandleOnPopupTicketInfo(ticketType, quantity);
        }
    }

    /// <summary>
    /// Called after a ticket popup is handled and when a new ad starts, so stale ticket info from
    /// an earlier ad is not replayed.
    /// </summary>
    void ClearCachedPopupTicketInfo()
    {
        GlobalServiceLocator.UserService.CurrentPopupTicketInfo = 0;
        GlobalServiceLocator.UserService.CurrentPopupTicketInfoQuantity = 0;
    }

    /// <summary>
    /// Mirrors the subscriptions made in Start; removing a delegate that is not currently attached
    /// is a no-op in C#, so order and duplicates here are harmless.
    /// </summary>
    void OnDestroy()
    {
        GlobalServiceLocator.UserService.OnNameChangeRequired -= HandleOnNameChangeRequired;
        GlobalServiceLocator.ApplicationService.OnDisconnected -= HandleServerOnDisconnected;
        GlobalServiceLocator.ApplicationService.OnClientConnectionLost -= HandleServerOnDisconnected;
        GlobalServiceLocator.UserService.OnSendMessageToServerFailed -= HandleServerOnSendMessageToServerFailed;
        GlobalServiceLocator.FriendService.OnUserRejoinedLobbyTooQuickly -= HandleOnUserRejoinedLobbyTooQuickly;
        GlobalServiceLocator.FriendService.OnRequestShowNotifications -= HandleOnRequestShowNotifications;
        GlobalServiceLocator.FriendService.OnRequestShowChat -= HandleOnRequestShowChat;
        GlobalServiceLocator.LobbyService.OnStartRankedQueue -= HandleOnStartRankedQueue;
        GlobalServiceLocator.LobbyService.OnAcceptRankedPopup -= HandleOnAcceptRankedPopup;
        GlobalServiceLocator.LobbyService.OnRankedTimeoutDuration -= HandleOnRankedTimeoutDuration;
        GlobalServiceLocator.LobbyService.OnLeaveRankedQueue -= HandleOnLeaveRankedQueue;
        GlobalServiceLocator.FriendService.OnPartyStatusChanged -= HandleOnPartyStatusChanged;
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronDataReceived;
        // HandleCauldronAfterCooldown is attached only while a post-cooldown status request is
        // outstanding, so it may or may not be present here.
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronAfterCooldown;
        GlobalServiceLocator.UserService.OnReferAFriendPopup -= HandleServerOnReferAFriendPopup;
        GlobalServiceLocator.UserService.OnCurrencyUpdated -= HandleOnCurrencyUpdated;
        CauldronController.OnCurrencyChanged -= HandleOnCauldronCurrencyChanged;
        GlobalServiceLocator.UserService.OnAccountFlagsChanged -= HandleOnAccountFlagsChanged;
        GlobalServiceLocator.ShopService.OnProductPurchaseAttempt -= HandleOnProductPurchaseAttempt;
        GlobalServiceLocator.ShopService.OnProductPurchasePending -= HandleOnProductPurchasePendingVerification;
        GlobalServiceLocator.ShopService.OnProductPurchaseResult -= HandleOnProductPurchaseResult;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedInternal -= HandleOnProductPurchaseFailedInternal;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedAtStore -= HandleOnProductPurchaseFailedAtStore;
        GlobalServiceLocator.ShopService.OnProductPurchaseFailedAtBMGServer -= HandleOnProductPurchaseFailedAtBMGServer;
        GlobalServiceLocator.ShopService.OnProductPurchaseAskToBuyPendingApproval -= HandleOnProductPurchaseAskToBuyPendingApproval;

        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            GlobalServiceLocator.SteamService.OnSteamTransactionCancelled -= HandleOnPurchaseTransactionCancelledByUser;
            GlobalServiceLocator.UserService.OnLinkingFailed -= HandleOnLinkingFailed;
        }

        GlobalServiceLocator.UserService.OnRedeemSucceeded -= HandleServerOnRedeemSucceeded;
        GlobalServiceLocator.UserService.OnRedeemFailed -= HandleServerOnRedeemFailed;

        GlobalServiceLocator.UserService.OnCaptchaQuestion -= HandleOnCaptchaQuestion;
        GlobalServiceLocator.UserService.OnPopupTicketInfo -= HandleOnPopupTicketInfo;
        GlobalServiceLocator.UserService.OnFriendReferralFeedbackReceived -= HandleFriendReferralFeedback;
        GlobalServiceLocator.ShopService.OnShowPremiumPopup -= ShowPremiumPopup;
        GlobalServiceLocator.SteamService.OnShowSteamPrepurchasePopup -= ShowSteamPrepurchasePopup;

        Application.lowMemory -= OnLowMemory;
        Debug.Log("HomeSceneController listeners destroyed.");
    }
    
    /// <summary>
    /// Body example: the check-internet text, a blank line, then the reason string the service
    /// passed in.
    /// </summary>
    void HandleServerOnSendMessageToServerFailed(string reason)
    {
        string header = l10n("GUI_TARNATION");
        string body = string.Format("{0}\n\n{1}", l10n("GUI_CHECK_INTERNET"), reason);
        ShowDialog(header, body, DialogDetails.IconType.WARNING, DialogDetails.Preset.OK).AutoClose();
    }

    /// <summary>
    /// Both a server disconnect and a lost client connection end up resetting any party.
    /// </summary>
    void HandleServerOnDisconnected()
    {
        CleanupParty();
    }

    void CleanupParty()
    {
        // ResetParty is called only when the service reports the user is in a party.
        if (GlobalServiceLocator.FriendService.InParty)
        {
            GlobalServiceLocator.FriendService.ResetParty();
        }
    }

    void HandleOnUserRejoinedLobbyTooQuickly()
    {
        string header = l10n("GUI_TARNATION");
        string body = l10n("GUI_RANKED_MUST_WAIT");
        ShowDialog(header, body, DialogDetails.IconType.WARNING, DialogDetails.Preset.OK).AutoClose();
    }
    
    /// <summary>
    /// Keeps the play button label and the Party view in step with party membership.
    /// </summary>
    void HandleOnPartyStatusChanged(bool inParty)
    {
        Debug.LogFormat("Entered HomeSceneController.HandleOnPartyStatusChanged - inParty = {0}", inParty.ToString());

        if (PlayButtonLabel != null)
        {
            // The label reads the party text while in a party and the play text otherwise.
            PlayButtonLabel.text = l10n(inParty ? "GUI_PARTY_BUTTON" : "GUI_PLAY_BUTTON");
        }
        // Leaving a party while its view is open returns to StartingView; joining one from any
        // other view opens the Party view; otherwise the view is left as is.
        if (!inParty && activeView == View.Party)
        {
            ShowView(StartingView);
        }
        else if (inParty && activeView != View.Party)
        {
            ShowView(View.Party);
        }
    }
    /// <summary>
    /// Central view switch used by every menu handler and by several service events. Calling it
    /// with the already active view hides then re-shows that view's objects.
    /// </summary>
    public void ShowView (View view)
    {
        Debug.LogFormat("Entered HomeSceneController.ShowView() - View passed in: {0}", view);

        // Leaving the Party view resets the play state to Home.
        if (activeView == View.Party && view != View.Party)
        {
            currentPlayState_ = PlayState.Home;
        }
        // Hides the objects of the old view first, using the previous activeView value, before the
        // new view's objects are enabled.
        if (ViewStates.ContainsKey(activeView))
        {
            foreach(GameObject go in ViewStates[activeView].Views)
            {
                // Objects carrying a HomeViewController are toggled through it rather than through
                // GameObject.SetActive directly.
                HomeViewController hvc = go.GetComponent<HomeViewController>();
                if (hvc != null)
                {
                    hvc.SetActive(false);
                }
                else
                {
                    go.SetActive(false);
                }
            }
        }

        if (ViewStates.ContainsKey(view))
        {
            foreach (GameObject go in ViewStates[view].Views)
            {
                HomeViewController hvc = go.GetComponent<HomeViewController>();
                if (hvc != null)
                {
                    hvc.SetActive(true);
                }
                else
                {
                    go.SetActive(true);
                }
            }
        }
        

        // Home and GameModeSelect share the home music; it is restarted only when not already
        // playing, so moving between these two keeps the track going.
        if (view == View.Home || view == View.GameModeSelect)
        {
            // Start music if it's not already playing.
            if (!IsMusicPlaying("Sound/Home/HomepageMusic"))
            {
                StopMusic(null);
                PlayMusic("Sound/Home/HomepageMusic", true, global::AudioController.AudioChannel.Music);
            }
            // The back button is hidden only on Home; every other view, including GameModeSelect,
            // shows it.
            if (view == View.Home)
            {
                BackButton.SetActive(false);
            }
            else
            {
                BackButton.SetActive(true);
            }
        }
        else
        {
            BackButton.SetActive(true);
        }

        // Assigned only after the toggling above, because the hide step needed the old value.
        activeView = view;

        // Must follow the assignment because InitializeStore requires activeView to be Home.
        InitializeStore();

        // IsCauldronActive reads CauldronService.CurrentCauldron, so that must be non-null
        // whenever this runs with the animator active.
        if (CauldronMenuIconAnimator.gameObject.activeInHierarchy)
        {
            SetCauldronIcon(IsCauldronActive());
        }
    }

    /// <summary>
    /// Starts the shop store only when all three hold: not yet initialized, account flags received,
    /// Home view showing. Example: flags arrive while the Shop view is open, so nothing happens;
    /// the next ShowView(Home) starts the store.
    /// </summary>
    void InitializeStore()
    {
        bool storeNeedsToInitialize = !GlobalServiceLocator.ShopService.Store.IsInitialized();
        bool accountFlagsReceived = GlobalServiceLocator.UserService.IsAccountFlagsReceived;
        bool homeViewShowing = (activeView == View.Home);

        if (storeNeedsToInitialize && accountFlagsReceived && homeViewShowing)
        {
            GlobalServiceLocator.ShopService.Store.Initialize();
        }
    }

    /// <summary>
    /// Menu handlers like this one play the click sound, ask the network service to verify the
    /// socket, then switch views.
    /// </summary>
    public void CustomizationHandler()
    {
        Debug.Log("User clicked Customization menu option.");

        PlaySound("Sound/Common/ClickSound");

        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        ShowView(View.Customization);
    }

    /// <summary>
    /// Shop access rules. On Steam: Steam owners go to the shop; restricted non-owners get the
    /// Steam link popup; everyone else goes to the shop. Elsewhere: restricted users get the
    /// premium popup instead of the shop.
    /// </summary>
    public void ShopHandler()
    {
        Debug.Log("User clicked Shop menu option.");

        PlaySound("Sound/Common/ClickSound");

        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            if (GlobalServiceLocator.UserService.AccountFlags.OwnsSteam)
            {
                ShowView(View.Shop);
            }
            else if (GlobalServiceLocator.UserService.IsRestrictedUser())
            {
                GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
            }
            else
            {
                ShowView(View.Shop);
            }
        }
        else
        {
            if (GlobalServiceLocator.UserService.IsRestrictedUser())
            {
                ShowPremiumPopup();
            }
            else
            {
                ShowView(View.Shop);
            }
        }
    }

    public void AchievementsHandler()
    {
        Debug.Log("User clicked Achievements menu option.");

        PlaySound("Sound/Common/ClickSound");

        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        ShowView(View.Achievements);
    }

    /// <summary>
    /// Opens the profile popup; the view is not changed.
    /// </summary>
    public void ReferAFriendHandler()
    {
        Debug.Log("User clicked ReferAFriend menu option.");

        PlaySound("Sound/Common/ClickSound");

        ShowProfilePopup();
    }

    /// <summary>
    /// The Cauldron view opens only when the reachability verifier reports NetVerified; any other
    /// status shows a disconnected error and leaves the view unchanged.
    /// </summary>
    public void CauldronHandler()
    {
        Debug.Log("User clicked Cauldron menu option.");

        PlaySound("Sound/Common/ClickSound");

        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        if (ApplicationController.ApplicationContext.internetReachabilityVerifier.status == InternetReachabilityVerifier.Status.NetVerified)
        {
            ShowView(View.Cauldron);
        }
        else
        {
            string header = l10n("GUI_TARNATION");
            string body = l10n("GUI_DISCONNECTED_3");
            ShowDialog(header, body, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
    }

    /// <summary>
    /// Explicit values are given for each state. This class itself only assigns Home and InQueue;
    /// the field is protected, so subclasses can read and set it.
    /// </summary>
    protected enum PlayState
    {
        Uninitialized = -1,
        Home = 0,
        InLobby = 1,
        InQueue = 2,
        InGame = 3,
        PostGame = 4
    }

    protected PlayState currentPlayState_ = PlayState.Uninitialized;

    enum PlayButtonMode
    {
        Standard,
        Ranked
    }

    /// <summary>
    /// Base play button behaviour. In a party it opens the Party view; while queued it asks to
    /// leave the ranked queue; any other state does nothing in this base version.
    /// </summary>
    public virtual void PlayHandler()
    {
        if (GlobalServiceLocator.FriendService.InParty)
        {
            ShowView(View.Party);
            return;
        }

        if (currentPlayState_ == PlayState.InQueue)
        {
            //server sends LEAVE, handle in callback
            string header = l10n("GUI_RANKED_EXIT_QUEUE_TITLE");
            string body = l10n("GUI_RANKED_EXIT_QUEUE_MESSAGE");
            // Closes an earlier exit-confirm dialog so repeated clicks do not stack them; the
            // field also lets HandleOnAcceptRankedPopup close it.
            if (m_dialogExitInstance != null)
            {
                m_dialogExitInstance.Close();
            }
            m_dialogExitInstance = ShowDialog(header, body, DialogDetails.IconType.QUESTION, DialogDetails.Preset.YES_NO).AutoClose();

            // Only YES sends the leave request; NO just closes the dialog.
            m_dialogExitInstance.OnButtonActivated += (button) =>
            {
                if (button == DialogDetails.Button.YES)
                {
                    SendLeaveRankedQueueMessage();
                }
            };
        }
    }

    /// <summary>
    /// Creates a party for the mode chosen in the game mode selector; without a selected mode it
    /// shows an error instead.
    /// </summary>
    public void HandleClickCreateParty()
    {
        Debug.Log("Entered HomeSceneController.HandleClickCreateParty");

        PlaySound("Sound/Common/ClickSound");

        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        if (GameModeController.SelectedMode != null)
        {
            Debug.LogFormat("User clicked Create Party! Selected - brand({0}) gametype({1}) gamemode({2})",
                GlobalServiceLocator.UserService.CurrentBrand,
                GameModeController.SelectedType.Name,
                GameModeController.SelectedMode.Name);

            // The mode is stored on the friend service before CreateParty so the new party is made
            // with it.
            GlobalServiceLocator.FriendService.GameMode = GameModeController.SelectedMode;

            GlobalServiceLocator.FriendService.CreateParty();
        }
        else
        {
            ShowDialog(l10n("GUI_INVALID_SELECTION_SHORT"), l10n("GUI_SELECT_GAME_MODE"), DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
        }
    }

    public void OnFriendsButtonClick()
    {
        // Index 1 opens the friends tab of the panel; index 0, used for notifications, is the
        // other tab.
        this.FriendsPanelController.ShowView(1);
    }

    public void OnNotificationsButtonClick()
    {
        this.FriendsPanelController.ShowView(0);
    }

    /// <summary>
    /// Asks for confirmation; only YES sends the leave request, and the party status event then
    /// updates the UI.
    /// </summary>
    public void HandleOnClickLeavePartyButton()
    {
        Debug.Log("User clicked Leave Party button in Party Header.");

        PlaySound("Sound/Common/ClickSound");

        ShowDialog(l10n("GUI_LEAVE_PARTY_Q"), l10n("GUI_LEAVE_PARTY_MSG"), DialogDetails.IconType.QUESTION, DialogDetails.Preset.YES_NO).AutoClose()
            .OnButtonActivated += (button) =>
            {
                if (button == DialogDetails.Button.YES)
                {
                    SendLeavePartyMessage();
                }
            };
    }

    /// <summary>
    /// Always returns to Home regardless of how the current view was reached; nothing happens if
    /// already on Home.
    /// </summary>
    public void BackHandler()
    {
        PlaySound("Sound/Common/ClickSound");

        if (activeView != View.Home)
        {
            ShowView(View.Home);
        }
    }

    /// <summary>
    /// isRequeue is an int flag: any nonzero value counts as true. Example: isRequeue 1,
    /// secondsUntilQueue 30 sets the play state to InQueue, shows Home with the ranked label,
    /// starts the timer at 30 and opens the back-in-queue popup.
    /// </summary>
    void HandleOnStartRankedQueue(int isRequeue, int secondsUntilQueue)
    {
        Debug.LogFormat("Entered HandleStartRankedQueue - isRequeue: {0}, secondsTillQueue: {1}", isRequeue, secondsUntilQueue);

        currentPlayState_ = PlayState.InQueue;

        ShowView(View.Home);

        SetPlayButtonMode(PlayButtonMode.Ranked);
        
        RankedQueueTimerLabel.Seconds = secondsUntilQueue;

        if (Convert.ToBoolean(isRequeue))
        {
            m_rankedBackInQueuePopupControllerInstance = PopupController.ShowRankedBackInQueuePopup();
        }
    }

    /// <summary>
    /// Closes the accept, exit-confirm and back-in-queue popups first so only the new accept popup
    /// remains open.
    /// </summary>
    void HandleOnAcceptRankedPopup()
    {
        Debug.Log("Entered HandleOnAcceptRankedPopup");

        if (m_acceptRankedPopupInstance != null)
        {
            m_acceptRankedPopupInstance.Close();
        }
        if (m_dialogExitInstance != null)
        {
            m_dialogExitInstance.Close();
        }
        if (m_rankedBackInQueuePopupControllerInstance != null)
        {
            m_rankedBackInQueuePopupControllerInstance.Close();
        }

        m_acceptRankedPopupInstance = PopupController.ShowAcceptRankedPopup();
        // ACCEPT accepts the match and DECLINE leaves the queue; any other button is only logged.
        m_acceptRankedPopupInstance.OnButtonActivated += (button) =>
        {
            switch (button)
            {
                case DialogDetails.Button.ACCEPT:
                    Debug.Log("User accepted the Ranked Match.");
                    GlobalServiceLocator.LobbyService.AcceptRankedQueue();
                    break;

                case DialogDetails.Button.DECLINE:
                    Debug.Log("User declined the Ranked Match.");
                    GlobalServiceLocator.LobbyService.LeaveRankedQueue();
                    break;

                default:
                    Debug.LogWarningFormat("Unexpected button value in HandleOnAcceptRankedPopup - button value: {0}", button);
                    break;
            }
        };
    }

    /// <summary>
    /// Returns the play state to Home and shows the timeout duration; the play button mode is not
    /// changed here.
    /// </summary>
    void HandleOnRankedTimeoutDuration(int duration)
    {
        Debug.LogFormat("Entered HandleRankedTimeoutDuration - Duration: {0}", duration);

        currentPlayState_ = PlayState.Home;

        PopupController.ShowRankedTimeoutPopup(duration);
    }

    /// <summary>
    /// Resets the play state and the play button, then closes an accept popup that may still be
    /// open.
    /// </summary>
    void HandleOnLeaveRankedQueue()
    {
        Debug.Log("Entered HandleOnLeaveRankedQueue");

        currentPlayState_ = PlayState.Home;

        SetPlayButtonMode(PlayButtonMode.Standard);
        //if the player was in the process of accepting or denying Ranked from an AcceptRankedPopup, close the popup:
        if (m_acceptRankedPopupInstance != null)
        {
            m_acceptRankedPopupInstance.Close();
        }
    }

    /// <summary>
    /// Standard shows the play label and hides the queue timer; Ranked shows the queue label and
    /// the timer.
    /// </summary>
    void SetPlayButtonMode(PlayButtonMode mode)
    {
        switch (mode)
        {
            case PlayButtonMode.Standard:
                PlayButtonLabel.SetText(l10n("GUI_PLAY_BUTTON"));
                RankedQueueTimerLabel.gameObject.SetActive(false);
                break;

            case PlayButtonMode.Ranked:
                PlayButtonLabel.SetText(l10n("GUI_RANKED_QUEUE"));
                RankedQueueTimerLabel.gameObject.SetActive(true);
                break;

            default:
                Debug.LogWarningFormat("Unhandled PlayButtonMode in SetPlayButtonMode: {0}", mode);
                break;
        }
    }

    /// <summary>
    /// The passed cauldron is ignored; InitializeCauldron reads the current values from the
    /// service.
    /// </summary>
    void HandleCauldronDataReceived(Cauldron cauldron)
    {
        InitializeCauldron();
    }
    
    /// <summary>
    /// Seeds both the visible cooldown label and the activation timer from the service's remaining
    /// cooldown, then applies the active or inactive look right away.
    /// </summary>
    void InitializeCauldron()
    {
        Debug.Log("Initializing cauldron in HomeSceneController");
        cauldronActivationTimerController.OnCauldronTimerZero -= CauldronActivationChange;
        CauldronCooldownLabel.Seconds = GlobalServiceLocator.CauldronService.CooldownTimeRemaining;
        cauldronActivationTimerController.Seconds = GlobalServiceLocator.CauldronService.CooldownTimeRemaining;
        CauldronActivationChange();
        // With cooldown left, RequestCauldronOnCooldown is attached so the status is requested
        // again when the timer reaches zero; with none left, no follow-up request is made.
        if (cauldronActivationTimerController.Seconds > 0)
        {
            cauldronActivationTimerController.OnCauldronTimerZero += RequestCauldronOnCooldown;
        }
    }

    /// <summary>
    /// One-shot: detaches itself from the timer, attaches HandleCauldronAfterCooldown for the next
    /// status reply, then requests that status.
    /// </summary>
    void RequestCauldronOnCooldown()
    {
        Debug.Log("Requesting cauldron on cooldown");
        cauldronActivationTimerController.OnCauldronTimerZero -= RequestCauldronOnCooldown;
        GlobalServiceLocator.CauldronService.OnCauldronStatus += HandleCauldronAfterCooldown;
        GlobalServiceLocator.CauldronService.RequestCauldronStatus(true);
    }
    
    /// <summary>
    /// One-shot: detaches itself so only the first status reply after the cooldown is handled here,
    /// then refreshes the cauldron display.
    /// </summary>
    void HandleCauldronAfterCooldown(Cauldron cauldron)
    {
        GlobalServiceLocator.CauldronService.OnCauldronStatus -= HandleCauldronAfterCooldown;
        CauldronActivationChange();
    }

    /// <summary>
    /// Swaps between the cooldown countdown and the daily-brew label depending on whether the
    /// cauldron is active, changing each object only when its active state differs.
    /// </summary>
    void CauldronActivationChange()
    {
        Debug.Log("Entering CauldronActivationChange");
        bool cauldronActive = IsCauldronActive();
        if (cauldronActive)
        {
            if (CauldronCooldownLabel != null && CauldronCooldownLabel.gameObject != null && CauldronCooldownLabel.gameObject.activeSelf)
            {
                CauldronCooldownLabel.gameObject.SetActive(false);
            }
            if (DailyBrewLabel != null && DailyBrewLabel.gameObject != null && !DailyBrewLabel.gameObject.activeSelf)
            {
                DailyBrewLabel.gameObject.SetActive(true);
            }
            // The cackle plays only when the current cauldron's DataUpdatedByCooldownExpFlag
            // equals 2.
            if (GlobalServiceLocator.CauldronService != null 
                && GlobalServiceLocator.CauldronService.CurrentCauldron != null 
                && GlobalServiceLocator.CauldronService.CurrentCauldron.DataUpdatedByCooldownExpFlag == 2)
            {
                Debug.Log("Playing Witch Cackle sound");
                PlaySound("Sound/Cauldron/Cackle");
            }
        }
        else
        {
            if (CauldronCooldownLabel != null && CauldronCooldownLabel.gameObject != null && !CauldronCooldownLabel.gameObject.activeSelf)
            {
                CauldronCooldownLabel.gameObject.SetActive(true);
            }
            if (DailyBrewLabel != null && DailyBrewLabel.gameObject != null && DailyBrewLabel.gameObject.activeSelf)
            {
                DailyBrewLabel.gameObject.SetActive(false);
            }
        }

        // The icon is updated only while the animator's object is active in the hierarchy.
        if (CauldronMenuIconAnimator != null && CauldronMenuIconAnimator.gameObject != null && CauldronMenuIconAnimator.gameObject.activeInHierarchy)
        {
            SetCauldronIcon(cauldronActive);
        }
    }

    /// <summary>
    /// Active when a prize is waiting or the activation timer has run out. Convert.ToInt32 rounds a
    /// fractional value to the nearest integer (halves to even), so 0.4 seconds left already counts
    /// as active and 0.6 does not.
    /// </summary>
    bool IsCauldronActive()
    {
        return GlobalServiceLocator.CauldronService.CurrentCauldron.IsPrizeReadyToClaim() || Convert.ToInt32(cauldronActivationTimerController.Seconds) <= 0;
    }
    
    /// <summary>
    /// Plays the animator state named Brewing or Empty by hash; the controller needs states with
    /// exactly those names.
    /// </summary>
    void SetCauldronIcon(bool cauldronActive)
    {
        if (cauldronActive)
        {
            int cauldronActiveState = Animator.StringToHash("Brewing");
            CauldronMenuIconAnimator.Play(cauldronActiveState);
        }
        else
        {
            int cauldronInactiveState = Animator.StringToHash("Empty");
            CauldronMenuIconAnimator.Play(cauldronInactiveState);
        }
    }

    /// <summary>
    /// Currency changes raised by the cauldron view always update the display, unlike
    /// HandleOnCurrencyUpdated, which skips while the Cauldron view is active.
    /// </summary>
    void HandleOnCauldronCurrencyChanged(CurrencyType currencyType, int currencyTotal)
    {
        CurrencyController.UpdateCurrencyDisplay(currencyType, currencyTotal);
    }

    /// <summary>
    /// The dialog text key is built from the reason's integer value; a reason with value 3 looks up
    /// GUI_ERROR_STEAM_LINKING_3.
    /// </summary>
    void HandleOnLinkingFailed(LinkingFailure reason)
    {
        string header = l10n("GUI_FLUMMERY");
        string body = l10n(string.Format("GUI_ERROR_STEAM_LINKING_{0}", (int)reason));
        ShowDialog(header, body, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();
    }

    /// <summary>
    /// Account flags arriving can satisfy one of the store start conditions, so InitializeStore is
    /// tried again.
    /// </summary>
    void HandleOnAccountFlagsChanged(UserAccountFlags flags)
    {
        InitializeStore();
    }

    /// <summary>
    /// The item and quantity of the purchase in progress, passed to the result popup. Each purchase
    /// outcome handler below resets them to null and 1.
    /// </summary>
    CommonItemData currentPurchaseAttemptData_ = null;
    int currentPurchaseAttemptQuantity_ = 1;

    void HandleOnProductPurchaseAttempt(CommonItemData data, int quantity)
    {
        currentPurchaseAttemptData_ = data;
        currentPurchaseAttemptQuantity_ = quantity;
    }


    /// <summary>
    /// The pending-verification dialog appears only while a purchase is active, and its instance is
    /// kept so each outcome handler can close it.
    /// </summary>
    void HandleOnProductPurchasePendingVerification()
    {
        if (GlobalServiceLocator.ShopService.IsActivelyPurchasing)
        {
            string header = l10n("GUI_PENDING_PURCHASE_TITLE");
            string body = l10n("GUI_PENDING_PURCHASE_BLURB");
            m_pendingVerificationPrefabInstance = ShowDialog(header, body,
                DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();
        }
    }

    /// <summary>
    /// The result popup is shown only while a purchase is active, but the attempt fields are reset
    /// either way.
    /// </summary>
    void HandleOnProductPurchaseResult(ProductPurchaseResult result)
    {
        ClosePendingVerificationDialog();

        if (GlobalServiceLocator.ShopService.IsActivelyPurchasing)
        {
            purchaseResultPopup.ShowPopup(result, currentPurchaseAttemptData_, currentPurchaseAttemptQuantity_);
        }

        currentPurchaseAttemptData_ = null;
        currentPurchaseAttemptQuantity_ = 1;
    }

    /// <summary>
    /// The internal-failure popup is shown whether or not a purchase is active.
    /// </summary>
    void HandleOnProductPurchaseFailedInternal(ProductPurchaseInternalFailureReason failureReason)
    {
        ClosePendingVerificationDialog();

        purchaseResultPopup.ShowInternalFailurePopup(failureReason);

        currentPurchaseAttemptData_ = null;
        currentPurchaseAttemptQuantity_ = 1;
    }

    /// <summary>
    /// A null product is ignored, leaving the attempt fields unchanged. A user cancel is routed to
    /// the cancel handler; any other reason shows an error whose key comes from the reason's
    /// integer value, so a value of 2 looks up GUI_STORE_FAILURE_PURCHASE_2.
    /// </summary>
    void HandleOnProductPurchaseFailedAtStore(Product product, PurchaseFailureReason failureReason)
    {
        if (product != null)
        {
            if (failureReason != PurchaseFailureReason.UserCancelled)
            {
                string header = l10n("GUI_FLUMMERY");
                string body = l10n(string.Format("GUI_STORE_FAILURE_PURCHASE_{0}", (int)failureReason));
                ShowDialog(header, body, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();

                currentPurchaseAttemptData_ = null;
                currentPurchaseAttemptQuantity_ = 1;
            }
            else
            {
                HandleOnPurchaseTransactionCancelledByUser();
            }
        }
    }

    void HandleOnProductPurchaseFailedAtBMGServer()
    {
        ClosePendingVerificationDialog();

        string header = l10n("GUI_FLUMMERY");
        string body = l10n("GUI_STORE_FAILURE_PURCHASE_BMG_SERVER");
        ShowDialog(header, body, DialogDetails.IconType.ERROR, DialogDetails.Preset.OK).AutoClose();

        currentPurchaseAttemptData_ = null;
        currentPurchaseAttemptQuantity_ = 1;
    }

    /// <summary>
    /// The pending dialog is replaced with the ask-to-buy message and the attempt is forgotten.
    /// </summary>
    void HandleOnProductPurchaseAskToBuyPendingApproval()
    {
        ClosePendingVerificationDialog();

        string header = l10n("GUI_PENDING_PURCHASE_TITLE");
        string body = l10n("GUI_PENDING_PURCHASE_ASKTOBUY");
        ShowDialog(header, body, DialogDetails.IconType.INFORMATION, DialogDetails.Preset.OK).AutoClose();

        currentPurchaseAttemptData_ = null;
        currentPurchaseAttemptQuantity_ = 1;
    }

    /// <summary>
    /// Reached from a Steam transaction cancel and from a store failure with UserCancelled.
    /// </summary>
    void HandleOnPurchaseTransactionCancelledByUser()
    {
        ClosePendingVerificationDialog();

        string header = l10n("GUI_STORE_PURCHASE_CANCELLED_TITLE");
        string body = l10n("GUI_STORE_PURCHASE_CANCELLED_MSG");
        ShowDialog(header, body, DialogDetails.IconType.DEFAULT, DialogDetails.Preset.OK).AutoClose();

        currentPurchaseAttemptData_ = null;
        currentPurchaseAttemptQuantity_ = 1;
    }

    /// <summary>
    /// Redemption outcomes also close any pending-verification dialog before showing the redeem
    /// result popup.
    /// </summary>
    void HandleServerOnRedeemFailed(RedeemResult result)
    {
        ClosePendingVerificationDialog();
        redeemResultPopup.ShowPopup(result);
    }

    void HandleServerOnRedeemSucceeded(int itemType, int itemId, List<string> additionalValues)
    {
        ClosePendingVerificationDialog();
        redeemResultPopup.ShowPopup(itemType, itemId, additionalValues);
    }

    // only update the currency controller when it doesn't match the state
    // so as not to overwrite the value in the correct set of HUD graphics
    // when we're on the Cauldron View
    void HandleOnCurrencyUpdated(CurrencyType currencyType, int currencyTotal)
    {
        if (activeView != View.Cauldron)
        {
            CurrencyController.UpdateCurrencyDisplay(currencyType, currencyTotal);
        }
    }

    /// <summary>
    /// Creates the refer-a-friend popup under the first child Canvas. The cached award is cleared
    /// even when no canvas is found, so it will not be replayed.
    /// </summary>
    void HandleServerOnReferAFriendPopup(FriendReferralAward friendReferralAward)
    {
        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            PlaySound("Sound/Common/ClickSound");
            ReferAFriendPopupController rafPopupController = 
                CreatePrefab(referAFriendPopup, canvas.GetComponent<RectTransform>());
            rafPopupController.Load(friendReferralAward);
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to referAFriendPopup.");
        }
        GlobalServiceLocator.UserService.CurrentFriendReferralAward = null;
    }

    /// <summary>
    /// Shows a warning first; any button closing it opens the name-change popup under SafeZone, and
    /// nothing opens if SafeZone is null.
    /// </summary>
    void HandleOnNameChangeRequired()
    {
        string header = l10n("GUI_FLUMMERY");
        string body = l10n("GUI_ACCOUNT_NAME_CHANGE_REQUIRED");

        PlaySound("Sound/Common/Error");

        ShowDialog(header, body, DialogDetails.IconType.WARNING, DialogDetails.Preset.OK).AutoClose()
            .OnButtonActivated += (button) =>
            {
                if (SafeZone != null)
                {
                    NameChangePopupController ncpc = CreatePrefab(nameChangePopup, SafeZone.GetComponent<RectTransform>());
                    if (ncpc != null)
                    {
                        ncpc.ShowPopup(false, true);
                    }
                    else
                    {
                        Debug.LogError("Unable to instantiate Name Change Popup.");
                    }
                }
            };
    }

    /// <summary>
    /// An empty question string means no captcha is pending; the property must be non-null because
    /// Length is read directly.
    /// </summary>
    void CheckForActiveCaptcha()
    {
        if (GlobalServiceLocator.UserService.CaptchaActiveQuestion.Length > 0)
        {
            HandleOnCaptchaQuestion(GlobalServiceLocator.UserService.CaptchaActiveQuestion);
        }
    }

    /// <summary>
    /// Reuses an existing captcha popup with the new question rather than creating a second; the
    /// second argument to ShowPopup is true on reuse and false on first creation.
    /// </summary>
    void HandleOnCaptchaQuestion(string question)
    {
        if (m_captchaPopupInstance != null)
        {
            m_captchaPopupInstance.ShowPopup(question, true);
        }
        else if (SafeZone != null)
        {
            m_captchaPopupInstance = CreatePrefab<CaptchaPopupController>(captchaPopupPrefab, SafeZone);
            if (m_captchaPopupInstance != null)
            {
                m_captchaPopupInstance.ShowPopup(question, false);
            }
            else
            {
                Debug.LogError("Unable to instantiate Captcha Popup.");
            }
        }
    }

    /// <summary>
    /// Chooses sound and dialog by feedback status, then clears the cached feedback so it is not
    /// shown again. feedback itself must be non-null.
    /// </summary>
    void HandleFriendReferralFeedback(FriendReferralFeedback feedback)
    {
        string header = l10n("GUI_FLUMMERY");
        string body = String.Empty;

        DialogDetails.Preset preset = DialogDetails.Preset.OK;

        if (feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.INVALID_CODE)
        {
            PlaySound("Sound/Common/Error");
            body = l10n("GUI_REFERRAL_ERROR_INVALID_CODE");
            ShowDialog(header, body, DialogDetails.IconType.ERROR, preset).AutoClose();
        }
        else if (feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.CODE_USED)
        {
            PlaySound("Sound/Common/Error");
            body = l10n("GUI_REFERRAL_ERROR_CODE_USED");
            ShowDialog(header, body, DialogDetails.IconType.ERROR, preset).AutoClose();
        }
        else if (feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_MISMATCH)
        {
            PlaySound("Sound/Common/Error");
            string mismatchHeader = l10n("GUI_REFERRAL_ERROR_REFERRAL_MISMATCH_HEADER");
            // The two %name% placeholders in the localized text are filled from the feedback's
            // mismatch usernames.
            body = l10n("GUI_REFERRAL_ERROR_REFERRAL_MISMATCH")
                .Replace("%name1%", feedback.ReferrerMismatchUsername1)
                .Replace("%name2%", feedback.ReferrerMismatchUsername2);
            ShowDialog(mismatchHeader, body, DialogDetails.IconType.WARNING, DialogDetails.Preset.YES_NO).AutoClose()
                .OnButtonActivated += (button) =>
                {
                    // YES acts only while a restricted popup is open: it marks that popup to
                    // override the existing referral and re-runs its code input.
                    if (button == DialogDetails.Button.YES && m_restrictedPopupPrefabInstance != null)
                    {
                        m_restrictedPopupPrefabInstance.overrideExistingRAF = true;
                        m_restrictedPopupPrefabInstance.HandleTrialInputCodeButtonClick();
                    }
                };
        }
        else if (feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.REFERRAL_SUCCESS)
        {
            // On success any open restricted popup is closed before the success dialog.
            if (m_restrictedPopupPrefabInstance != null)
            {
                m_restrictedPopupPrefabInstance.Close();
            }
            PlaySound("Sound/Home/PurchaseSound");
            string successHeader = l10n("GUI_REFERRAL_SUCCESS_HEADER");
            body = l10n("GUI_REFERRAL_SUCCESS").Replace("%name%", feedback.ReferrerUsername);
            ShowDialog(successHeader, body, DialogDetails.IconType.NONE, preset).AutoClose();
        }
        else if (feedback.Status == FriendReferralFeedback.FriendReferralFeedbackStatus.UNLOCKED_MORE_CODES)
        {
            PlaySound("Sound/Cauldron/CauldronFanfare");
            ShowFriendReferralExplainerPopup();
        }
        else
        {
            PlaySound("Sound/Common/Error");
            body = l10n("GUI_REFERRAL_ERROR_UNEXPECTED");
            ShowDialog(header, body, DialogDetails.IconType.ERROR, preset).AutoClose();
        }
        GlobalServiceLocator.UserService.CurrentFriendReferralFeedback = null;
    }

    void HandleOnRequestShowNotifications()
    {
        this.FriendsPanelController.ShowView(0);
    }

    /// <summary>
    /// Opens the friends panel directly on the chat with the given friend.
    /// </summary>
    void HandleOnRequestShowChat(int friendId)
    {
        this.FriendsPanelController.OpenFriendsToChat(friendId);
    }

    DialogController m_pendingVerificationPrefabInstance = null;

    /// <summary>
    /// Closes the last pending-verification dialog if one was stored; the reference itself is kept.
    /// </summary>
    void ClosePendingVerificationDialog()
    {
        if (m_pendingVerificationPrefabInstance != null)
        {
            m_pendingVerificationPrefabInstance.Close();
        }
    }

    /// <summary>
    /// Latest instance of each popup, so a new request or a service event can close or reuse the
    /// previous one.
    /// </summary>
    AcceptRankedPopupController m_acceptRankedPopupInstance = null;
    RankedBackInQueuePopupController m_rankedBackInQueuePopupControllerInstance = null;
    DialogController m_dialogExitInstance = null;
    CaptchaPopupController m_captchaPopupInstance = null;
    PremiumPopupController m_premiumPopupPrefabInstance = null;
    RestrictedPopupController m_restrictedPopupPrefabInstance = null;
    RestrictedWithAdsPopupController m_restrictedWithAdsPopupPrefabInstance = null;
    EarnedTicketsPopupController m_earnedTicketsPopupPrefabInstance = null;
    FriendReferralExplainerPopupController m_friendReferralExplainerPopupPrefabInstance = null;
    XmlAssetPopup m_xmlAssetPopupInstance = null;

    void SendLeavePartyMessage()
    {
        GlobalServiceLocator.FriendService.LeaveParty();
    }

    void SendLeaveRankedQueueMessage()
    {
        GlobalServiceLocator.LobbyService.LeaveRankedQueue();
    }

    /// <summary>
    /// Unlike the other popups, the profile popup is not instantiated here; ShowPopup is called on
    /// the assigned reference directly.
    /// </summary>
    void ShowProfilePopup()
    {
        GlobalServiceLocator.NetworkService.VerifySocketConnection();
        this.profilePopupPrefab.ShowPopup();
    }

    /// <summary>
    /// Closes a previous explainer, creates a new one, and wires its more-info button to open the
    /// profile popup and then close the explainer.
    /// </summary>
    void ShowFriendReferralExplainerPopup()
    {
        if (m_friendReferralExplainerPopupPrefabInstance != null)
        {
            m_friendReferralExplainerPopupPrefabInstance.Close();
        }

        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            m_friendReferralExplainerPopupPrefabInstance = CreatePrefab(friendReferralExplainerPopupPrefab, canvas.GetComponent<RectTransform>());
            if (m_friendReferralExplainerPopupPrefabInstance != null)
            {
                m_friendReferralExplainerPopupPrefabInstance.ShowPopup();
                m_friendReferralExplainerPopupPrefabInstance.MoreInfoButton.onClick.AddListener(() =>
                {
                    PlaySound("Sound/Common/ClickSound");
                    ShowProfilePopup();
                    m_friendReferralExplainerPopupPrefabInstance.Close();
                });
            }
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to friendReferralExplainerPopupPrefab.");
        }
    }

    /// <summary>
    /// Replaces any open premium popup with a fresh one under the first child Canvas.
    /// </summary>
    public void ShowPremiumPopup()
    {
        if (m_premiumPopupPrefabInstance != null)
        {
            m_premiumPopupPrefabInstance.Close();
        }

        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            m_premiumPopupPrefabInstance = CreatePrefab(premiumPopupPrefab, canvas.GetComponent<RectTransform>());
            if (m_premiumPopupPrefabInstance != null)
            {
                m_premiumPopupPrefabInstance.ShowPopup();
            }
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to premiumPopupPrefab.");
        }
    }

    /// <summary>
    /// Maps the flag to an XML popup asset: 1, 2, 3 and 5 each have one; any other value, including
    /// 4, is logged and nothing is shown.
    /// </summary>
    public void ShowSteamPrepurchasePopup(int flag)
    {
        string xmlName = string.Empty;
        switch (flag)
        {
            case 1: xmlName = "XMLData/XMLAssetPopups/SteamWebPremiumPromo.xml"; break;
            case 2: xmlName = "XMLData/XMLAssetPopups/SteamCovenPromo.xml"; break;
            case 3: xmlName = "XMLData/XMLAssetPopups/SteamPromo.xml"; break;
            case 5: xmlName = "XMLData/XMLAssetPopups/SteamMobilePremiumPromo.xml"; break;
            default:
                Debug.LogFormat("Unrecognized flag in ShowSteamPrepurchasePopup: {0}", flag);
                return;
        }

        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            // A new popup is created on every call and is not tracked in a field; its own actions
            // destroy it.
            XmlAssetPopup xmlAssetPopupInstance = CreatePrefab(this.xmlAssetPopupPrefab, canvas.GetComponent<RectTransform>());
            xmlAssetPopupInstance.ShowPopup(xmlName);

            xmlAssetPopupInstance.OnXmlAssetAction += (action, info) =>
            {
                PlaySound("Sound/Common/ClickSound");

                switch (action)
                {
                    case "close":
                        Destroy(xmlAssetPopupInstance.gameObject);
                        break;

                    // On Steam the store page is opened through the Steam service (the DLC page
                    // for flag 2); elsewhere the info string from the popup is opened as a URL.
                    // The popup is destroyed in both cases.
                    case "navigateToUrl":
                        if (ApplicationController.ApplicationContext.IsSteamPlatform())
                        {
                            if (GlobalServiceLocator.IsReady &&
                                GlobalServiceLocator.SteamService.IsSupported &&
                                GlobalServiceLocator.SteamService.IsInitialized)
                            {
                                if (flag == 2)
                                {
                                    GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
                                }
                                else
                                {
                                    GlobalServiceLocator.SteamService.ShowSteamStoreAppPage();
                                }
                            }
                            else
                            {
                                Debug.LogWarning("SteamService is not available.");
                            }
                        }
                        else
                        {
                            NavigateToUrl(info);
                        }

                        Destroy(xmlAssetPopupInstance.gameObject);
                        break;

                    default: Debug.LogWarningFormat("Unrecognized action: {0}", action); break;
                }
            };
        }
    }

    /// <summary>
    /// Replaces any open restricted popup; the stored instance is also used by the referral
    /// feedback handler.
    /// </summary>
    public void ShowRestrictedPopup()
    {
        if (m_restrictedPopupPrefabInstance != null)
        {
            m_restrictedPopupPrefabInstance.Close();
        }

        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            m_restrictedPopupPrefabInstance = CreatePrefab(restrictedPopupPrefab, canvas.GetComponent<RectTransform>());
            if (m_restrictedPopupPrefabInstance != null)
            {
                m_restrictedPopupPrefabInstance.ShowPopup();
            }
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to restrictedPopupPrefab.");
        }
    }

    /// <summary>
    /// Passes this controller to the popup and listens for its request to play an ad; a previous
    /// instance is not closed first.
    /// </summary>
    public void ShowRestrictedWithAdsPopup()
    {
        Canvas canvas = this.GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            m_restrictedWithAdsPopupPrefabInstance = CreatePrefab(restrictedWithAdsPopupPrefab, canvas.GetComponent<RectTransform>());
            if (m_restrictedWithAdsPopupPrefabInstance != null)
            {
                m_restrictedWithAdsPopupPrefabInstance.ShowPopup(this);
                m_restrictedWithAdsPopupPrefabInstance.onShowAd += HandleOnShowAd;
            }
        }
        else
        {
            Debug.LogWarning("Unable to find target canvas to parent to restrictedWithAdsPopupPrefab.");
        }
    }

    /// <summary>
    /// Starts an ad. The server flag and cached ticket info are cleared first so only ticket info
    /// for this ad counts.
    /// </summary>
    void HandleOnShowAd()
    {
        m_adResponseReceivedFromServer = false;
        ClearCachedPopupTicketInfo();
        ad.Show(AdFinished);
    }

    /// <summary>
    /// Only records the outcome; Update sees the flag and shows the dialog via ShowAdResult.
    /// </summary>
    void AdFinished(ShowResult result)
    {
        m_adResult = result;
        m_adResponseReceivedLocally = true;
    }

    /// <summary>
    /// Finished shows the success dialog only if the server's ticket info has not already arrived,
    /// because that path shows the earned-tickets popup itself; Skipped, Failed and any other
    /// result always show an error dialog.
    /// </summary>
    void ShowAdResult()
    {
        bool showResultPopup = false;

        string header = string.Empty;
        string body = string.Empty;
        DialogDetails.IconType icon = DialogDetails.IconType.DEFAULT;
        DialogDetails.Preset preset = DialogDetails.Preset.OK;
        string errorSfx = string.Empty;

        switch (m_adResult)
        {
            case ShowResult.Finished:
                header = l10n("GUI_CONGRATULATIONS");
                body = l10n("GUI_RESTRICTED_W_AD_SUCCESS");
                icon = DialogDetails.IconType.DEFAULT;
                // Despite the variable name, this is the success sound for a finished ad.
                errorSfx = "Sound/Home/PurchaseSound";
                if (!m_adResponseReceivedFromServer)
                {
                    showResultPopup = true;
                }
                break;

            case ShowResult.Skipped:
                header = l10n("GUI_FLUMMERY");
                body = l10n("GUI_RESTRICTED_W_AD_NO_SKIPPING");
                icon = DialogDetails.IconType.WARNING;
                errorSfx = "Sound/Common/Error";
                showResultPopup = true;
                break;

            case ShowResult.Failed:
            default:
                header = l10n("GUI_FLUMMERY");
                body = l10n("GUI_RESTRICTED_W_AD_FAILED");
                icon = DialogDetails.IconType.ERROR;
                errorSfx = "Sound/Common/Error";
                showResultPopup = true;
                break;
        }

        if (showResultPopup)
        {
            PlaySound(errorSfx);
            ShowDialog(header, body, icon, preset).AutoClose();
        }
    }

    /// <summary>
    /// Marks that the server answered, then shows the earned-tickets popup only for type 1 when the
    /// user is not premium, or type 2 when the account does not own Coven; any other type shows
    /// nothing. The cache is cleared in every case.
    /// </summary>
    void HandleOnPopupTicketInfo(int ticketType, int quantity)
    {
        m_adResponseReceivedFromServer = true;

        // An earlier earned-tickets popup is closed before deciding, even when no new one will be
        // shown.
        if (m_earnedTicketsPopupPrefabInstance != null)
        {
            m_earnedTicketsPopupPrefabInstance.Close();
        }

        bool showEarnedTicketsPopup = false;
        if (ticketType == 1 && !GlobalServiceLocator.UserService.IsPremiumUser())
        {
            showEarnedTicketsPopup = true;
        }
        else if (ticketType == 2 && !GlobalServiceLocator.UserService.AccountFlags.OwnsCoven)
        {
            showEarnedTicketsPopup = true;
        }
        
        if (showEarnedTicketsPopup)
        {
            Canvas canvas = this.GetComponentInChildren<Canvas>();
            if (canvas != null)
            {
                m_earnedTicketsPopupPrefabInstance = CreatePrefab(earnedTicketsPopupPrefab, canvas.GetComponent<RectTransform>());
                if (m_earnedTicketsPopupPrefabInstance != null)
                {
                    PlaySound("Sound/Cauldron/Ding");
                    m_earnedTicketsPopupPrefabInstance.ShowPopup(ticketType, quantity);
                }
            }
            else
            {
                Debug.LogWarning("Unable to find target canvas to parent to earnedTicketsPopupPrefab.");
            }
        }

        ClearCachedPopupTicketInfo();
    }
    
    /// <summary>
    /// Null or empty strings are ignored; anything else is passed to Application.OpenURL.
    /// </summary>
    void NavigateToUrl(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Only logs the warning in red through Unity rich text; no memory is released here.
    /// </summary>
    void OnLowMemory()
    {
        Debug.LogWarning("<color=red>Low memory warning received.</color>");
    }
}
