/*
 * Turns the game service's events into on-screen feedback for a match that cycles through role
 * info, day, night, voting, defense, judgement and game-over phases, and turns the player's clicks
 * back into service calls. Start waits for services and a game mode, caches ActiveGameState,
 * subscribes the handlers and builds the phase timer table, and OnDestroy removes the service
 * subscriptions again. Server handlers refresh the target menu, timer, header messages, music and
 * popups, while coroutines play timed sequences such as will, death note and role reveal after a
 * death. Client-side tags for roles with target tracking (doused, hexed, poisoned, trap states)
 * are kept in step from target choices, day transitions and string table ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds Inspector references to panels and prefabs, plus per-match state that several handlers
/// share: ActiveGameState, the open popup instances, pending poison records, the trial counter and
/// the who-died flag. The protected virtual handlers let a subclass change how individual phases
/// are presented.
/// </summary>
public class BaseGameSceneUIController : UIController
{
    // Prefabs.
    public GameObject BugReportPrefab;
    public ReportPlayerController ReportPlayerPrefab;
  public CaptchaPopupController captchaPopupPrefab;

    // Header Message.
    [Header("Header Message")]
    public Color PlayerNameColor;
    public TMPro.TextMeshProUGUI SimpleNoticeLabel;
    /// <summary>
    /// Indexed by DeathNoteType in ShowDeathNote, so each note type that can reach it (a player's
    /// DeathNoteType or a role's NoteType) needs a prefab entry here.
    /// </summary>
    public MurderNoteTypeDictionary DeathNotePrefabs = new MurderNoteTypeDictionary();

    // User Panel.
    [Header("User Panel")]
    public TMPro.TextMeshProUGUI PlayerName;

    // Role List.
    [Header("Role List")]
    public GameObject RoleListContainer;
    public RoleListItemController RoleListItemPrefab;
    public RoleListPopupController RoleListPopupPrefab;

    // Role Card
    [Header("Role Card")]
    public RectTransform RoleCardPopupAnchor;
    public RoleCardController RoleCard;
    public TMPro.TextMeshProUGUI RoleNameLabel;
    public RoleCardPopupController RoleCardPopupPrefab;

    // Victory
    public VictoryConditionsPopupController VictoryConditionsPopupPrefab;
    public Button VictoryConditionsButton;

    // Game
    [Header("Game")]
    public GameObject ScrimPanel;
    public HeaderMessageController HeaderMessage;
    public TimerPanelController TimerPanel;
    /// <summary>
    /// PopulateTargetMenu looks up a prefab here by the local player's role id on every platform,
    /// and on non-mobile platforms also one from InlineRoleActionPanelConfig; each falls back to
    /// its own default prefab when no item matches.
    /// </summary>
    public RoleActionPanelConfig RoleActionPanelConfig;
    public RoleActionPanelConfig InlineRoleActionPanelConfig;
    public TMPro.TextMeshProUGUI DayLabel;
    public TMPro.TextMeshProUGUI DayNumberLabel;
    public SomeoneHasWonController SomeoneHasWonPanel;
    public Grayscale Grayscale;
    // Attack
    public GameObject BloodAnimGO;
    public Animator YouDiedBloodAnim;

    // Target Menu
    [Header("TargetMenu")]
    public BaseTargetMenuListController TargetMenuController;
    public GameObject TargetMenuContainer;
    public TargetMenuFilterController TargetMenuFilters;
    public SpriteAtlas FactionIconAtlas;

    // Last Will
    [Header("Last Will")]
    public GameObject LastWillPanel;
    public LastWillController WhoDiedLastWill;
    public LastWillController MyLastWill;
    public LastWillController OtherLastWill;

    // Death Note
    [Header("Death Note")]
    public GameObject DeathNotePanel;

    // Chat
    [Header("Chat")]
    public GameObject ChatLogPanel;
    public GameObject ChatLog;
    public ChatController ChatboxController;
    public ChatLogController ChatlogController;

    // Notepad
    [Header("Notepad")]
    public GameObject Notepad;

    // Judgement
    [Header("Judgement")]
    public DefendPanelController DefendPanel;
    public GameObject JudgementPanel;
    public TMPro.TextMeshProUGUI JudgementPlayerNameLabel;

    // Who Died and How
    [Header("WhoDiedAndHow")]
    public WhoDiedAndHowController WhoDiedAndHowPanel;
    public Animator WhoDiedCutout;

    // Ability Menu
    [Header("Ability Menus")]
    public SpriteAtlas RoleAbilityAtlas;
    /// <summary>
    /// Looked up by the role's AuxAbilityMenu name in InitAuxTargetMenu; the instantiated copy is
    /// kept in m_auxTargetMenuGO.
    /// </summary>
    public AuxAbilityMenuDictionary AuxAbilityMenus;
    public SingleTargetMenuController SingleTargetMenu;

    // Panels
    [Header("Panels")]
    public RectTransform RoleDetailsPanel;
    public RectTransform TargetMenuPanel;
    public RectTransform ChatPanel;
    public RectTransform SafeZone;

    // Pirates
    [Header("Pirate")]
    public PirateMenuController PirateAttackPrefab;
    public PirateMenuController PirateDefensePrefab;

    // Taunts
    [Header("Taunts")]
    public TauntMenuController TauntMenu;

    // Achievements
    [Header("Achievements")]
    public AchievementListPopupController AchievementsPopupPrefab;
    [HideInInspector]
    private Image scrimImage;

    /// <summary>
    /// Invoked through RaiseOnRefreshNotification after target-menu changes, and only on non-mobile
    /// platforms.
    /// </summary>
    protected System.Action OnRefreshNotification;

    /// <summary>
    /// Seconds per phase, filled once in Start from the game mode's TimingProfile.
    /// HandleServerOnGamePhaseChanged shows the timer only for phases present here and hides it for
    /// every other phase.
    /// </summary>
    protected Dictionary<GameState.Phase, int> PhaseTimers = new Dictionary<GameState.Phase, int>();

    protected GameState ActiveGameState;

    /// <summary>
    /// Read-only note of another player, shown from the target menu or the death announcement;
    /// m_myDeathNote is the player's own editable note. Keeping them apart lets HideDeathNote close
    /// the announcement without touching the player's own note.
    /// </summary>
    protected BaseDeathNoteController m_currentDeathNote;
    protected BaseDeathNoteController m_myDeathNote;

    /// <summary>
    /// The leave-game confirmation dialog; its button callback closes it and sets this back to
    /// null.
    /// </summary>
    protected DialogController m_activeDialog;
    protected ReportPlayerController m_currentReportDialog;
  protected CaptchaPopupController m_captchaPopupInstance;
    protected RoleCardPopupController m_roleCardPopupInstance;
    protected RoleListPopupController m_roleListPopupInstance;
    protected VictoryConditionsPopupController m_victoryConditionsPopupInstance;
    protected AchievementListPopupController m_achievementsPopupInstance;
    /// <summary>
    /// Instance of the current role's aux ability menu, or null when the role has none. When set,
    /// ability target events hand the target to it instead of calling OnTargetSelectionCompleted
    /// directly.
    /// </summary>
    protected GameObject m_auxTargetMenuGO;
    /// <summary>
    /// Queue of earned achievements not yet displayed; ShowAchievements removes the ones it shows
    /// and leaves the rest for a later call.
    /// </summary>
    protected List<Achievements.Achievement> m_achievementsToShow = new List<Achievements.Achievement>();
    /// <summary>
    /// Each tuple is (target position, day number passed to the day transition that applied the
    /// Poisoned tag). HandleServerOnDiscussion drops entries from earlier days and RevealRole drops
    /// every entry for a dead player, so the same position may appear more than once.
    /// </summary>
    private List<RSG.Tuple<int, int>> poisonerPendingDeaths = new List<RSG.Tuple<int, int>>();
    /// <summary>
    /// Trials started since the last day transition. Only the first trial of a day gets the
    /// trial-will-begin header and the extra 3 seconds taken off the votes-needed message.
    /// </summary>
    private int trialCount_ = 0;
    /// <summary>
    /// Set by the first WhoDiedCutout "Next" trigger of a day and cleared when discussion fires
    /// "Reset", so the two triggers stay paired even when several players died; NotifyResurrection
    /// also waits while it is set.
    /// </summary>
    private bool showingWhoDied_ = false;
    /// <summary>
    /// Captured in Start before any flash recolours the scrim, so ResetScrim can restore the colour
    /// and alpha used when judgement and game-over panels show the scrim.
    /// </summary>
    private Color scrimDefaultColor;
    private float scrimDefaultAlpha;
    /// <summary>
    /// Guards OnEnable so the enabled notification is raised once per component.
    /// </summary>
    private bool firstEnabled = false;

    /// <summary>
    /// Raises OnGameEnabled on the first enable only; later disable and enable cycles of the object
    /// find the flag set and raise nothing.
    /// </summary>
    void OnEnable()
    {
        if (!firstEnabled)
        {
            firstEnabled = true;
            GlobalServiceLocator.GameService.RaiseOnGameEnabled();
        }
    }

    /// <summary>
    /// Runs as a coroutine: waits for WaitForServiceInitialization, then polls once per frame until
    /// the active game state has a GameMode, because the TimingProfile lookups below need it. After
    /// caching the state it attaches every handler and only then raises OnLoadComplete, so the
    /// handlers are in place before load completion is signalled.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        while (GlobalServiceLocator.GameService.ActiveGameState.GameMode == null)
        {
            yield return null;
        }

        // Most handlers use this cached reference; HandleServerOnRoleInfo and
        // HandleOnTrapperNightAbility read the service's ActiveGameState directly instead.
        ActiveGameState = GlobalServiceLocator.GameService.ActiveGameState;

        Debug.Log("Initializing GameSceneUIController listeners.");

        GlobalServiceLocator.GameService.OnGamePhaseChanged += HandleServerOnGamePhaseChanged;
        GlobalServiceLocator.GameService.OnRoleInfo += HandleServerOnRoleInfo;
        GlobalServiceLocator.GameService.OnRoleList += HandleServerOnRoleList;
        GlobalServiceLocator.GameService.OnFirstDayTransition += HandleServerOnFirstDayTransition;
        GlobalServiceLocator.GameService.OnNight += HandleServerOnNight;
        GlobalServiceLocator.GameService.OnNightTransition += HandleServerOnNightTransition;
        GlobalServiceLocator.GameService.OnDiscussion += HandleServerOnDiscussion;
        GlobalServiceLocator.GameService.OnVoting += HandleServerOnVoting;
        GlobalServiceLocator.GameService.OnDefenseTransition += HandleServerOnDefenseTransition;
        GlobalServiceLocator.GameService.OnStartDefense += HandleServerOnStartDefense;
        GlobalServiceLocator.GameService.OnStartJudgement += HandleServerOnStartJudgement;
        GlobalServiceLocator.GameService.OnGuilty += HandleServerOnGuilty;
        GlobalServiceLocator.GameService.OnInnocent += HandleServerOnInnocent;
        GlobalServiceLocator.GameService.OnTellLastWill += HandleServerTellLastWill;
        GlobalServiceLocator.GameService.OnUserDied += HandleServerOnUserDied;
        GlobalServiceLocator.GameService.OnBroughtBackToLife += HandleServerOnBroughtBackToLife;
        GlobalServiceLocator.GameService.OnRoleChanged += HandleServerOnRoleChanged;
        GlobalServiceLocator.GameService.OnDayTransition += HandleServerOnDayTransition;
        GlobalServiceLocator.GameService.OnPlayerDied += HandleServerOnPlayerDied;
        GlobalServiceLocator.GameService.OnCovenGotNecronomicon += HandleServerOnCovenGotNecronomicon;
        GlobalServiceLocator.GameService.OnPlayerLynched += HandleServerOnPlayerLynched;
        GlobalServiceLocator.GameService.OnFirstDay += HandleServerOnFirstDay;
        GlobalServiceLocator.GameService.OnDay += HandleServerOnDay;
        GlobalServiceLocator.GameService.OnUserVoted += HandleServerOnUserVoted;
        GlobalServiceLocator.GameService.OnUserCanceledVote += HandleServerOnUserCanceledVote;
        GlobalServiceLocator.GameService.OnUserChangedVote += HandleServerOnUserChangedVote;
        GlobalServiceLocator.GameService.OnDeathNote += HandleServerOnDeathNote;
        GlobalServiceLocator.GameService.OnMayorRevealed += HandleServerOnMayorRevealed;
        GlobalServiceLocator.GameService.OnFullMoonNight += HandleServerOnFullMoonNight;
        GlobalServiceLocator.GameService.OnGameOver += HandleServerOnGameOver;
        GlobalServiceLocator.GameService.OnNecronomiconChangedHands += HandleServerOnNecronomiconChangedHands;
        GlobalServiceLocator.GameService.OnUserDisconnected += HandleServerOnUserDisconnected;
        GlobalServiceLocator.GameService.OnVIPTarget += HandleServerOnVIPTarget;
        GlobalServiceLocator.GameService.OnJuggernautKills += HandleServerOnJuggernautKills;
        GlobalServiceLocator.GameService.OnDuelTarget += HandleServerOnDuelTarget;
        GlobalServiceLocator.GameService.OnPirateDuel += HandleServerOnPirateDuel;
        GlobalServiceLocator.GameService.OnResurrection += HandleServerOnResurrection;
        GlobalServiceLocator.GameService.OnAbilityTargetsChanged += HandleOnAbilityTargetsChanged;
        GlobalServiceLocator.GameService.OnGuardianAngelProtection += HandleServerOnGuardianAngelProtection;
        GlobalServiceLocator.GameService.OnTrapperTrapReady += HandleOnTrapperTrapReady;
        GlobalServiceLocator.GameService.OnTrapperNightAbility += HandleOnTrapperNightAbility;
        GlobalServiceLocator.GameService.OnStringTableMessage += HandleOnStringTableMessage;
        GlobalServiceLocator.ChatService.OnIgnoreStatusChanged += HandleOnIgnoreStatusChanged;
        GlobalServiceLocator.UserService.OnEarnedAchievements += HandleOnEarnedAchievements;

        // Setup Target Menu.
        TargetMenuController.OnTargetEvent += HandleOnTargetEvent;

        // Setup Phase Timers.
        PhaseTimers.Add(GameState.Phase.RoleInfo, ActiveGameState.GameMode.TimingProfile["role_info"]);
        PhaseTimers.Add(GameState.Phase.FirstDay, ActiveGameState.GameMode.TimingProfile["first_day"]);
        PhaseTimers.Add(GameState.Phase.Night, ActiveGameState.GameMode.TimingProfile["night"]);
        PhaseTimers.Add(GameState.Phase.Discussion, ActiveGameState.GameMode.TimingProfile["discussion"]);
        PhaseTimers.Add(GameState.Phase.Voting, ActiveGameState.GameMode.TimingProfile["voting"]);
        PhaseTimers.Add(GameState.Phase.Defense, ActiveGameState.GameMode.TimingProfile["defense"]);
        PhaseTimers.Add(GameState.Phase.Judgement, ActiveGameState.GameMode.TimingProfile["judgement"]);
        PhaseTimers.Add(GameState.Phase.LastWords, ActiveGameState.GameMode.TimingProfile["last_words"]);
        PhaseTimers.Add(GameState.Phase.EndGame, ActiveGameState.GameMode.TimingProfile["game_over"]);

        // Setup Taunt Menu.
        TauntMenu.OnTauntSelected += HandleTauntChosen;

        // The Image and its default colour are cached here because FlashScreen overwrites the
        // colour and ResetScrim puts it back.
        scrimImage = ScrimPanel.GetComponent<Image>();
        scrimDefaultColor = scrimImage.color;
        scrimDefaultAlpha = scrimImage.color.a;

        // Initial Display Configuration (Required for proper display duration of GUI_XDIED_LAST_NIGHT).
        TimerPanel.ProgressTimer.onCountdownComplete += HandleOnCountdownComplete;
        WhoDiedAndHowPanel.gameObject.SetActive(true);

        GlobalServiceLocator.GameService.RaiseOnLoadComplete();

        // The player's own will is saved only through this close callback; HandleSaveWill does
        // nothing when the close reports false.
        MyLastWill.OnClosed += HandleSaveWill;
    }

    #region Server Messages:

    /// <summary>
    /// Detaches from the service events that Start attached to, so later service events no longer
    /// reach this destroyed controller. The null check covers teardown after the game service is
    /// already gone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (GlobalServiceLocator.GameService != null)
        {
            GlobalServiceLocator.GameService.OnGamePhaseChanged -= HandleServerOnGamePhaseChanged;
            GlobalServiceLocator.GameService.OnRoleInfo -= HandleServerOnRoleInfo;
            GlobalServiceLocator.GameService.OnRoleList -= HandleServerOnRoleList;
            GlobalServiceLocator.GameService.OnFirstDayTransition -= HandleServerOnFirstDayTransition;
            GlobalServiceLocator.GameService.OnNight -= HandleServerOnNight;
            GlobalServiceLocator.GameService.OnNightTransition -= HandleServerOnNightTransition;
            GlobalServiceLocator.GameService.OnDiscussion -= HandleServerOnDiscussion;
            GlobalServiceLocator.GameService.OnVoting -= HandleServerOnVoting;
            GlobalServiceLocator.GameService.OnDefenseTransition -= HandleServerOnDefenseTransition;
            GlobalServiceLocator.GameService.OnStartDefense -= HandleServerOnStartDefense;
            GlobalServiceLocator.GameService.OnStartJudgement -= HandleServerOnStartJudgement;
            GlobalServiceLocator.GameService.OnGuilty -= HandleServerOnGuilty;
            GlobalServiceLocator.GameService.OnInnocent -= HandleServerOnInnocent;
            GlobalServiceLocator.GameService.OnTellLastWill -= HandleServerTellLastWill;
            GlobalServiceLocator.GameService.OnUserDied -= HandleServerOnUserDied;
            GlobalServiceLocator.GameService.OnBroughtBackToLife -= HandleServerOnBroughtBackToLife;
            GlobalServiceLocator.GameService.OnRoleChanged -= HandleServerOnRoleChanged;
            GlobalServiceLocator.GameService.OnDayTransition -= HandleServerOnDayTransition;
            GlobalServiceLocator.GameService.OnPlayerDied -= HandleServerOnPlayerDied;
            GlobalServiceLocator.GameService.OnCovenGotNecronomicon -= HandleServerOnCovenGotNecronomicon;
            GlobalServiceLocator.GameService.OnPlayerLynched -= HandleServerOnPlayerLynched;
            GlobalServiceLocator.GameService.OnDay -= HandleServerOnDay;
            GlobalServiceLocator.GameService.OnFirstDay -= HandleServerOnFirstDay;
            GlobalServiceLocator.GameService.OnUserVoted -= HandleServerOnUserVoted;
            GlobalServiceLocator.GameService.OnUserCanceledVote -= HandleServerOnUserCanceledVote;
            GlobalServiceLocator.GameService.OnUserChangedVote -= HandleServerOnUserChangedVote;
            GlobalServiceLocator.GameService.OnDeathNote -= HandleServerOnDeathNote;
            GlobalServiceLocator.GameService.OnMayorRevealed -= HandleServerOnMayorRevealed;
            GlobalServiceLocator.GameService.OnFullMoonNight -= HandleServerOnFullMoonNight;
            GlobalServiceLocator.GameService.OnGameOver -= HandleServerOnGameOver;
            GlobalServiceLocator.GameService.OnNecronomiconChangedHands -= HandleServerOnNecronomiconChangedHands;
            GlobalServiceLocator.GameService.OnUserDisconnected -= HandleServerOnUserDisconnected;
            GlobalServiceLocator.GameService.OnVIPTarget -= HandleServerOnVIPTarget;
            GlobalServiceLocator.GameService.OnJuggernautKills -= HandleServerOnJuggernautKills;
            GlobalServiceLocator.GameService.OnDuelTarget -= HandleServerOnDuelTarget;
            GlobalServiceLocator.GameService.OnPirateDuel -= HandleServerOnPirateDuel;
            GlobalServiceLocator.GameService.OnResurrection -= HandleServerOnResurrection;
            GlobalServiceLocator.GameService.OnAbilityTargetsChanged -= HandleOnAbilityTargetsChanged;
            GlobalServiceLocator.GameService.OnGuardianAngelProtection -= HandleServerOnGuardianAngelProtection;
            GlobalServiceLocator.GameService.OnTrapperTrapReady -= HandleOnTrapperTrapReady;
            GlobalServiceLocator.GameService.OnTrapperNightAbility -= HandleOnTrapperNightAbility;
            GlobalServiceLocator.GameService.OnStringTableMessage -= HandleOnStringTableMessage;
            GlobalServiceLocator.ChatService.OnIgnoreStatusChanged -= HandleOnIgnoreStatusChanged;
            GlobalServiceLocator.UserService.OnEarnedAchievements -= HandleOnEarnedAchievements;
            Debug.Log("GameSceneUIController listeners destroyed.");
        }
    }
    #endregion

    #region Callbacks:

    /// <summary>
    /// Sends a guilty vote; the judgement panel stays open until HandleServerOnGuilty or
    /// HandleServerOnInnocent hides it.
    /// </summary>
    public void HandleGuiltySelected()
    {
        PlaySound("Sound/Common/ClickSound");
        GlobalServiceLocator.GameService.JudgeGuilty();
    }

    /// <summary>
    /// Sends an innocent vote; the panel is hidden later by the verdict handlers, not here.
    /// </summary>
    public void HandleInnocentSelected()
    {
        PlaySound("Sound/Common/ClickSound");
        GlobalServiceLocator.GameService.JudgeInnocent();
    }

    /// <summary>
    /// Central dispatcher for actions chosen in the target menu. Each event type maps to a service
    /// call, popup or chat command, and whatever branch runs, the list is refreshed and the refresh
    /// notification raised afterwards so button states reflect the new selection, vote or ignore
    /// status.
    /// </summary>
    public void HandleOnTargetEvent(TargetEvent evt)
    {
        TargetEventType eventType = evt.EventType;

        switch (eventType)
        {
            case TargetEventType.Ability:
                if (evt.Target != null)
                {
                    // Read before SelectTarget so it reflects the targets held before this
                    // selection; the completion message uses it to choose between the first-target
                    // and changed-target wording.
                    bool hadPreviousTarget = ActiveGameState.Me.AbilityTargets.Count > 0;

                    bool preventServerTargetNotification = false;
                    // For these two roles the third argument of TargetPosition is passed as true;
                    // their aux menu still receives the target below.
                    if (ActiveGameState.Me.IsHypnotist() || ActiveGameState.Me.IsPotionMaster())
                    {
                        preventServerTargetNotification = true;
                    }

                    SelectTarget(evt.Target, preventServerTargetNotification: preventServerTargetNotification);

                    // With an aux menu the confirmation and the completion message are left to it
                    // (see InitAuxTargetMenu); without one the completion message is posted right
                    // away.
                    if (m_auxTargetMenuGO != null)
                    {
                        AuxAbilityMenuController auxMenu = m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>();
                        auxMenu.SetTarget(evt.Target);
                        auxMenu.HadPreviousTarget = hadPreviousTarget;
                        auxMenu.Show();
                    }
                    else
                    {
                        OnTargetSelectionCompleted(evt.Target, hadPreviousTarget);
                    }
                }
                break;
            // cancelTarget true sends SelectTarget down its cancel path even when evt.Target is
            // set; the null target then makes OnTargetSelectionCompleted post the changed-mind
            // message in Toggle mode.
            case TargetEventType.CancelAbility:
                SelectTarget(evt.Target, true);
                OnTargetSelectionCompleted(null, true);
                break;
            case TargetEventType.Vote:
                if (evt.Target != null)
                {
                    // Votes are sent by seat position; the service reports the result back through
                    // the vote handlers, which refresh only the affected rows.
                    GlobalServiceLocator.GameService.VoteForPlayer(evt.Target.Position);
                }
                break;
            case TargetEventType.CancelVote:
                GlobalServiceLocator.GameService.CancelVoteForPlayer();
                break;
            // Another player's will: closeable, read-only and without send-to-chat, shown in the
            // OtherLastWill controller.
            case TargetEventType.LastWill:
                ShowLastWill(OtherLastWill, evt.Target, true, true, false);
                break;
            // Shows the target's note read-only; ShowDeathNote reuses an open read-only note, so a
            // second click while one is open changes nothing.
            case TargetEventType.DeathNote:
                ShowDeathNote(evt.Target.DeathNote, true, true, evt.Target.DeathNoteType);
                break;
            // Fills the taunt list for this target and the current phase before the menu is shown.
            case TargetEventType.Taunt:
                RefreshTauntMenu(evt.Target);
                TauntMenu.Show();
                break;
            case TargetEventType.Whisper:
                HandleWhisper(evt);
                break;
            case TargetEventType.Report:
                // A player already reported gets an auto-closing OK dialog instead of a second
                // report form.
                if (GlobalServiceLocator.GameService.IsPlayerAlreadyReported(evt.Target.Position))
                {
                    string title = l10n("GUI_REPORT_PLAYER_REPORTED_ALREADY_TITLE");
                    string body = l10n("GUI_REPORT_PLAYER_REPORTED_ALREADY").Replace("%player%", evt.Target.Name);

                    ShowDialog(title, body, DialogDetails.IconType.DEFAULT, DialogDetails.Preset.OK).AutoClose();
                }
                else
                {
                    // Destroying the previous form first keeps at most one report dialog alive.
                    if (m_currentReportDialog != null)
                    {
                        Destroy(m_currentReportDialog.gameObject);
                        m_currentReportDialog = null;
                    }

                    // Without a SafeZone no report form is created at all.
                    if (SafeZone != null)
                    {
                        m_currentReportDialog = Instantiate(ReportPlayerPrefab);
                        m_currentReportDialog.GetComponent<RectTransform>().SetParent(SafeZone.transform, false);

                        m_currentReportDialog.SetPlayerName(evt.Target.Name, evt.Target.Position);
                        // Both listeners read m_currentReportDialog when they fire, so they act on
                        // whatever dialog the field holds at that moment and set it back to null
                        // afterwards.
                        m_currentReportDialog.OnCancelled.AddListener(() =>
                        {
                            Destroy(m_currentReportDialog.gameObject);
                            m_currentReportDialog = null;
                        });

                        m_currentReportDialog.OnSubmitted.AddListener((position) =>
                        {
                            ReportedPlayerInfo submittedInfo = new ReportedPlayerInfo();
                            submittedInfo.Position = position;
                            submittedInfo.Reason = m_currentReportDialog.GetReason();
                            submittedInfo.PlayerName = m_currentReportDialog.GetPlayerName();
                            // Newlines in the details text are sent as carriage returns.
                            submittedInfo.Description = m_currentReportDialog.GetDetails().Replace("\n", "\r");
                            GlobalServiceLocator.GameService.ReportPlayer(submittedInfo);

                            string stringKey = "GUI_REPORT_FILED_AGAINST_PLAYER";
                            string msg = l10n(stringKey).Replace("%player%", submittedInfo.PlayerName);
                            ChatboxController.AddMessage(msg, l10nStyle(stringKey));
                            
                            Destroy(m_currentReportDialog.gameObject);
                            m_currentReportDialog = null;
                        });
                    }
                }
                break;
            case TargetEventType.Ignore:
                // Positions index ActiveGameState.Players from zero, while chat commands take the
                // position plus one; position 0 becomes "/ignore 1".
                String ignoreCommmand = string.Format("/ignore {0}", evt.Target.Position + 1);
                GlobalServiceLocator.ChatService.SendMessage(ignoreCommmand);
                break;
            case TargetEventType.Unignore:
                String unignoreCommmand = string.Format("/unignore {0}", evt.Target.Position + 1);
                GlobalServiceLocator.ChatService.SendMessage(unignoreCommmand);
                break;
        }

        // Runs for every event type, including cases that did nothing because the target was null.
        TargetMenuController.RefreshList();
        RaiseOnRefreshNotification();
    }

    /// <summary>
    /// Forwards refreshes to OnRefreshNotification only on non-mobile platforms.
    /// </summary>
    void RaiseOnRefreshNotification()
    {
        if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
        {
            OnRefreshNotification();
        }
    }

    /// <summary>
    /// Normalises line endings before saving: "a\r\nb\r" becomes "a\nb\n" after the two
    /// replacements and "a\nb" after Trim. A close that passes false saves nothing and posts no
    /// message.
    /// </summary>
    protected void HandleSaveWill(bool saveWill)
    {
        if (saveWill)
        {
            string willText = MyLastWill.Text.Replace("\r\n", "\n").Replace("\r", "\n").Trim();
            GlobalServiceLocator.GameService.SetLastWill(willText);

            string resultMsg = l10n("GUI_LAST_WILL_SAVED");
            ChatboxController.AddMessage(resultMsg);
        }
    }

    /// <summary>
    /// Only prefills the chat input with "/whisper" and the position plus one; the player finishes
    /// and sends the message.
    /// </summary>
    protected virtual void HandleWhisper(TargetEvent evt)
    {
        ChatboxController.SetInput("/whisper " + (evt.Target.Position + 1) + " ");
    }

    /// <summary>
    /// Works as a toggle: an existing popup is closed, otherwise a new one is created under
    /// SafeZone and loaded with the local player's current role. The null test uses Unity's
    /// overloaded equality, so a destroyed popup counts as absent.
    /// </summary>
    public void HandleClickVictoryConditions()
    {
        PlaySound("Sound/Common/ClickSound");

        if (m_victoryConditionsPopupInstance != null)
        {
            m_victoryConditionsPopupInstance.Close();
        }
        else if (SafeZone != null)
        {
            m_victoryConditionsPopupInstance = CreatePrefab<VictoryConditionsPopupController>(VictoryConditionsPopupPrefab, SafeZone);

            if (m_victoryConditionsPopupInstance != null)
            {
                Role role = ActiveGameState.Me.CurrentRole;
                m_victoryConditionsPopupInstance.Load(role);
            }
            else
            {
                Debug.LogError("Unable to instantiate VictoryConditionsPopupPrefab.");
            }
        }
    }

    public virtual void HandleClickLastWill()
    {
    }

    /// <summary>
    /// Opens the player's own will editable, closeable and with send-to-chat enabled; with readOnly
    /// false ShowLastWill reads MyLastWill rather than LastWill.
    /// </summary>
    public void OpenLastWill()
    {
        ShowLastWill(MyLastWill, ActiveGameState.Me, true, false, true);
    }

    /// <summary>
    /// Closes the own note with true only when it exists, is editable and is visible; any other
    /// state opens it instead. OpenDeathNote creates a new note only when m_myDeathNote is null or
    /// destroyed.
    /// </summary>
    public void HandleClickDeathNote()
    {
        PlaySound("Sound/Common/ClickSound");

        if (m_myDeathNote != null && m_myDeathNote.isActiveAndEnabled && !m_myDeathNote.ReadOnly && m_myDeathNote.gameObject.activeInHierarchy && m_myDeathNote.gameObject.activeSelf)
        {
            m_myDeathNote.Close(true);
        }
        else
        {
            OpenDeathNote();
        }
    }

    public void OpenDeathNote()
    {
        // Opens the editable note with the text from Me.MurderNote and the prefab for the current
        // role's NoteType.
        ShowDeathNote(ActiveGameState.Me.MurderNote, false, true, ActiveGameState.Me.CurrentRole.NoteType);
    }

    public void HandleClickChatLog()
    {
        PlaySound("Sound/Common/ClickSound");
        // activeInHierarchy is false when a parent is inactive too, so in that case the click
        // activates the log rather than hiding it.
        ChatLog.SetActive(!ChatLog.activeInHierarchy);
    }

    public void HandleClickCloseChatLog()
    {
        PlaySound("Sound/Common/ClickSound");
        ChatLog.SetActive(false);
    }

    /// <summary>
    /// Builds the target for the single-target button from the role's SingleTargetType, then runs
    /// the same selection and completion steps as the target menu. A null target makes SelectTarget
    /// cancel, so a second click on an already selected target acts as an unselect.
    /// </summary>
    public void HandleSingleTargetMenuClicked()
    {
        PlaySound("Sound/Common/ClickSound");

        bool hadPreviousTarget = ActiveGameState.Me.AbilityTargets.Count > 0;

        Player target = null;

        switch (ActiveGameState.Me.CurrentRole.SingleTargetType)
        {
            case Role.SingleTargetMenuTarget.Self:
                // Self type: Me is targeted unless Me is already the first ability target.
                // Example: no targets yields Me; AbilityTargets [Me] yields null and cancels.
                if (ActiveGameState.Me.AbilityTargets.Count == 0 || ActiveGameState.Me.AbilityTargets[0] != ActiveGameState.Me)
                {
                    target = ActiveGameState.Me;
                }
                
                break;
            case Role.SingleTargetMenuTarget.Fixed:
                // Fixed type: FixedTarget is chosen only while there are no ability targets; any
                // existing target leaves null, which cancels.
                if (ActiveGameState.Me.AbilityTargets.Count == 0)
                {
                    target = ActiveGameState.Me.FixedTarget;
                }

                break;
            default:
                break;
        }

        SelectTarget(target);
        OnTargetSelectionCompleted(target, hadPreviousTarget);
    }

    public void HandleLeaveGame()
    {
        PlaySound("Sound/Common/ClickSound");
        LeaveGame();
    }

    public void HandleClickNotepad()
    {
        PlaySound("Sound/Common/ClickSound");
        bool show = !Notepad.activeInHierarchy;
        Notepad.SetActive(show);
    }

    #endregion

    #region Helper Functions:

    /// <summary>
    /// Outside EndGame the player must confirm through a YES_NO dialog whose text depends on
    /// faction and whether the player is alive; at EndGame the leave message is sent with no
    /// dialog.
    /// </summary>
    private void LeaveGame()
    {
        if (ActiveGameState.CurrentPhase != GameState.Phase.EndGame)
        {
            // The allowed-to-leave text is shown only when the role's faction is not 1 and the
            // player is dead; every other case gets the not-allowed text, but the dialog is
            // offered either way.
            if (ActiveGameState.Me.CurrentRole.Faction != 1 && !ActiveGameState.Me.IsAlive)
            {
                m_activeDialog = ShowDialog(l10n("GUI_LEAVE_EARLY_ALLOWED"), DialogDetails.Preset.YES_NO);
            }
            else
            {
                m_activeDialog = ShowDialog(l10n("GUI_LEAVE_EARLY_NOT_ALLOWED"), DialogDetails.Preset.YES_NO);
            }

            m_activeDialog.OnButtonActivated += (buttonId) =>
            {
                m_activeDialog.Close();

                // Only button id 3 sends the leave message; any other button just closes the
                // dialog.
                if (buttonId == 3)
                {
                    SendLeaveGameMessage();
                }

                m_activeDialog = null;
            };
        }
        else
        {
            SendLeaveGameMessage();
        }
    }

    private void SendLeaveGameMessage()
    {
        GlobalServiceLocator.GameService.LeaveGame();
    }

    /// <summary>
    /// Chat feedback from the aux ability menu always goes to the chatbox and, when alsoLog is
    /// true, to the chat log as well.
    /// </summary>
    protected void OnAuxTargetControllerChatFeedback(string feedback, bool alsoLog)
    {
        ChatboxController.AddMessage(feedback);

        if (alsoLog)
        {
            ChatlogController.AddMessage(feedback);
        }
    }

    #endregion

    #region Server Messages:

    /// <summary>
    /// Shows the timer with the phase's duration from PhaseTimers, or hides it for phases without
    /// an entry, then refilters an open taunt menu for the new phase.
    /// </summary>
    void HandleServerOnGamePhaseChanged()
    {
        if (PhaseTimers.ContainsKey(ActiveGameState.CurrentPhase))
        {
            TimerPanel.gameObject.SetActive(true);

            TimerPanel.SetPhase(ActiveGameState.CurrentPhase);
            TimerPanel.SetTime(PhaseTimers[ActiveGameState.CurrentPhase]);
        }
        else
        {
            TimerPanel.gameObject.SetActive(false);
        }

        RefreshTauntMenu();
    }

    /// <summary>
    /// Runs when role information arrives: sets name and role details (faction tab included) before
    /// building the target menu and the role-specific ability menus that depend on that role.
    /// </summary>
    void HandleServerOnRoleInfo()
    {
        Player myPlayer = GlobalServiceLocator.GameService.ActiveGameState.Me;

        // Name and role
        PlayerName.SetText(myPlayer.Name);
        SetRoleDetails(myPlayer);

        PopulateTargetMenu();
        InitAuxTargetMenu();
        InitSingleTargetMenu();
    }

    /// <summary>
    /// Adds one list item per role in ActiveGameState.RoleList to RoleListContainer; existing
    /// children are not removed.
    /// </summary>
    void HandleServerOnRoleList()
    {
        foreach (Role role in ActiveGameState.RoleList)
        {
            RoleListItemController info = Instantiate<RoleListItemController>(RoleListItemPrefab);
            if (info != null)
            {
                info.SetRole(role.Id, role.Name, role.Color);
                info.onRoleClicked += HandleOnRoleClicked;
                info.GetComponent<RectTransform>().SetParent(RoleListContainer.GetComponent<RectTransform>(), false);
            }

        }
    }

    /// <summary>
    /// Closes any open role card or role list popup, then opens a popup for the clicked role.
    /// Random roles get a role list popup that can lead to nested cards; concrete roles get a role
    /// card with type, attack and defense copied from the game rules.
    /// </summary>
    void HandleOnRoleClicked(int roleId)
    {
        PlaySound("Sound/Common/ClickSound");

        if (m_roleCardPopupInstance != null)
        {
            m_roleCardPopupInstance.Close();
        }

        if (m_roleListPopupInstance != null)
        {
            m_roleListPopupInstance.Close();
        }

        GameRules gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();
        Role cachedRoleData = gameRules.Roles[roleId];

        // A new Role is built instead of using the cached entry, so renaming it to the coloured
        // variant below does not change the game rules data.
        Role role = new Role(cachedRoleData.Id, cachedRoleData.Name, cachedRoleData.Color);

        // A random role uses the GUI_ROLE_{id}_COLORED string as its name when that key exists,
        // otherwise keeps the cached name.
        if (gameRules.RandomRoles.ContainsKey(roleId))
        {
            if (GlobalServiceLocator.LocalizationService.StringExists(string.Format("GUI_ROLE_{0}_COLORED", role.Id)))
            {
                role.Name = l10n(string.Format("GUI_ROLE_{0}_COLORED", role.Id));
            }

            if (SafeZone != null)
            {
                m_roleListPopupInstance = CreatePrefab<RoleListPopupController>(RoleListPopupPrefab, SafeZone);

                if (m_roleListPopupInstance != null)
                {
                    m_roleListPopupInstance.GetComponent<RectTransform>().SetParent(RoleCardPopupAnchor, false);
                    m_roleListPopupInstance.Load(role);
                    m_roleListPopupInstance.onRoleClicked += HandleOnRoleListPopupRoleClick;
                }
                else
                {
                    Debug.LogError("Unable to instantiate RoleListPopupPrefab Popup.");
                }
            }
        }
        else
        {
            role.Type = cachedRoleData.Type;
            role.InitialAttackType = cachedRoleData.InitialAttackType;
            role.InitialDefenseType = cachedRoleData.InitialDefenseType;

            if (SafeZone != null)
            {
                m_roleCardPopupInstance = CreatePrefab<RoleCardPopupController>(RoleCardPopupPrefab, SafeZone);

                if (m_roleCardPopupInstance != null)
                {
                    RectTransform rectTransform = m_roleCardPopupInstance.GetComponent<RectTransform>();

                    rectTransform.SetParent(RoleCardPopupAnchor, false);
                    rectTransform.SetAsLastSibling();

                    // On non-mobile platforms the card is shown at 0.8 scale.
                    if (!GlobalServiceLocator.ApplicationService.IsMobilePlatform)
                    {
                        rectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    }

                    m_roleCardPopupInstance.Load(role);
                }
                else
                {
                    Debug.LogError("Unable to instantiate RoleCardPopupPrefab Popup.");
                }
            }
        }
    }

    /// <summary>
    /// Handles clicks inside a role list popup and is attached only to that popup's onRoleClicked.
    /// A random role replaces the list popup with a new one; a concrete role opens a card parented
    /// to the current list popup's RoleCardAnchor, leaving the list open.
    /// </summary>
    void HandleOnRoleListPopupRoleClick(int roleId)
    {
        PlaySound("Sound/Common/ClickSound");

        if (m_roleCardPopupInstance != null)
        {
            m_roleCardPopupInstance.Close();
        }

        GameRules gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();
        Role cachedRoleData = gameRules.Roles[roleId];

        Role role = new Role(cachedRoleData.Id, cachedRoleData.Name, cachedRoleData.Color);

        if (gameRules.RandomRoles.ContainsKey(roleId))
        {
            if (m_roleListPopupInstance != null)
            {
                m_roleListPopupInstance.Close();
            }

            if (SafeZone != null)
            {
                m_roleListPopupInstance = CreatePrefab<RoleListPopupController>(RoleListPopupPrefab, SafeZone);

                if (m_roleListPopupInstance != null)
                {
                    m_roleListPopupInstance.GetComponent<RectTransform>().SetParent(RoleCardPopupAnchor, false);
                    m_roleListPopupInstance.Load(role);
                    m_roleListPopupInstance.onRoleClicked += HandleOnRoleListPopupRoleClick;
                }
                else
                {
                    Debug.LogError("Unable to instantiate RoleListPopupPrefab Popup.");
                }
            }
        }
        else
        {
            role.Type = cachedRoleData.Type;
            role.InitialAttackType = cachedRoleData.InitialAttackType;
            role.InitialDefenseType = cachedRoleData.InitialDefenseType;

            if (SafeZone != null)
            {
                m_roleCardPopupInstance = CreatePrefab<RoleCardPopupController>(RoleCardPopupPrefab, SafeZone);

                if (m_roleCardPopupInstance != null)
                {
                    RectTransform anchor = m_roleListPopupInstance.RoleCardAnchor;
                    m_roleCardPopupInstance.GetComponent<RectTransform>().SetParent(anchor, false);
                    m_roleCardPopupInstance.Load(role);
                }
                else
                {
                    Debug.LogError("Unable to instantiate RoleCardPopupPrefab Popup.");
                }
            }
        }
    }

    /// <summary>
    /// Starts discussion music and writes "Day" with the number 1, since the first day has no day
    /// transition carrying a number.
    /// </summary>
    protected virtual void HandleServerOnFirstDay()
    {
        PlayMusic("Sound/Game/DiscussionMusic");
        TargetMenuController.RefreshList();
        RefreshSingleTargetMenuState();

        DayLabel.SetText(l10n("GUI_DAY_NUMBER"));
        DayNumberLabel.SetText("1");
    }

    /// <summary>
    /// First-day setup: shows the chat log and will panels, shows the death note panel only for
    /// roles whose note is always available, and disables the single-target button.
    /// </summary>
    protected virtual void HandleServerOnFirstDayTransition()
    {
        ChatLogPanel.SetActive(true);
        LastWillPanel.SetActive(true);
        DeathNotePanel.SetActive(ActiveGameState.Me.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.Always);

        HeaderMessage.ShowMessage(l10n("GUI_DAY_NUMBER") + " 1", 3f);
        TargetMenuController.RefreshList();
        SingleTargetMenu.Disable();

        StopMusic();
        PlaySound("Sound/Game/Rooster");
    }

    /// <summary>
    /// Night 1 uses the first transition text and every later night the second; the taunt menu is
    /// hidden because day taunts no longer apply.
    /// </summary>
    protected virtual void HandleServerOnNightTransition(int nightNumber)
    {
        StopMusic();
        PlaySound("Sound/Game/Wolves");

        string message = "";
        if (nightNumber == 1)
        {
            message = l10n("GUI_START_NIGHT_TRANSITION1");
        }
        else
        {
            message = l10n("GUI_START_NIGHT_TRANSITION2");
        }
        HeaderMessage.ShowMessage(message, 3f);
        TargetMenuController.RefreshList();
        SingleTargetMenu.Disable();

        if (TauntMenu.isActiveAndEnabled)
        {
            TauntMenu.Hide();
        }
    }

    /// <summary>
    /// Switches the target filter for the night. The Target tab is chosen only when the player has
    /// uses left and the role's night tag matches life state: NightAbility while alive or
    /// PostDeathNightAbility while dead; everything else shows All.
    /// </summary>
    protected virtual void HandleServerOnNight(int nightNumber)
    {
        StopMusic();
        PlayMusic("Sound/Game/NightMusic");

        RefreshSingleTargetMenuState();

        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.NightAbility) || ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.PostDeathNightAbility))
        {
            if (ActiveGameState.Me.AbilitiesRemaining > 0)
            {
                // Example: a dead player whose role has only NightAbility and 2 uses left stays
                // unrestricted and gets the All tab.
                bool isRestricted = false;
                if (ActiveGameState.Me.IsAlive)
                {
                    if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.NightAbility))
                    {
                        isRestricted = true;
                    }
                }
                else
                {
                    if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.PostDeathNightAbility))
                    {
                        isRestricted = true;
                    }
                }

                if (isRestricted)
                {
                    TargetMenuFilters.TargetToggle.isOn = true;
                }
                else
                {
                    TargetMenuFilters.AllToggle.isOn = true;
                }
            }
            else
            {
                TargetMenuFilters.AllToggle.isOn = true;
            }
        }
        else
        {
            TargetMenuFilters.AllToggle.isOn = true;
        }

        TargetMenuController.RefreshList();
        DayLabel.SetText(l10n("GUI_NIGHT_NUMBER"));
        DayNumberLabel.SetText(ActiveGameState.DayNumber.ToString());
    }

    /// <summary>
    /// A full moon can change which targets and single-target actions are valid, so both are
    /// recomputed.
    /// </summary>
    void HandleServerOnFullMoonNight()
    {
        RefreshSingleTargetMenuState();
        TargetMenuController.RefreshList();
    }

    /// <summary>
    /// Resets the trial counter, writes the day label, and turns the pending night target of a
    /// tracking role into its client-side tag. A dead Jester's non-innocent voter list is cleared
    /// here.
    /// </summary>
    protected virtual void HandleServerOnDayTransition(int dayNumber)
    {
        StopMusic();
        PlaySound("Sound/Game/Rooster");

        trialCount_ = 0;
        DayLabel.SetText(l10n("GUI_DAY_NUMBER"));
        DayNumberLabel.SetText(ActiveGameState.DayNumber.ToString());

        // PendingTargetForClientSideTracking is -1 when no target is waiting; after applying a tag
        // it is set back to -1 so the same target is not tagged again on the next day.
        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
        {
            if (ActiveGameState.Me.PendingTargetForClientSideTracking != -1)
            {
                if (ActiveGameState.Me.IsHexmaster())
                {
                    GlobalServiceLocator.GameService.SetPlayerTag(ActiveGameState.Me.PendingTargetForClientSideTracking, PlayerTag.Hexed);
                }
                else if (ActiveGameState.Me.IsArsonist())
                {
                    GlobalServiceLocator.GameService.SetPlayerTag(ActiveGameState.Me.PendingTargetForClientSideTracking, PlayerTag.Doused);
                }
                else if (ActiveGameState.Me.IsTrapper())
                {
                    // Trapper targeting self clears TrapSet and, while alive, marks the trap as
                    // being built; targeting anyone else promotes TrapReady to TrapSet.
                    if (ActiveGameState.Me.Position == ActiveGameState.Me.PendingTargetForClientSideTracking)
                    {
                        ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);

                        if (ActiveGameState.Me.IsAlive)
                        {
                            ActiveGameState.Me.Tags.Set(PlayerTag.TrapBeingBuilt);
                        }
                    }
                    else if (ActiveGameState.Me.Tags.IsSet(PlayerTag.TrapReady))
                    {
                        ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
                        ActiveGameState.Me.Tags.Set(PlayerTag.TrapSet);
                    }
                }
                else if (ActiveGameState.Me.IsPoisoner())
                {
                    GlobalServiceLocator.GameService.SetPlayerTag(ActiveGameState.Me.PendingTargetForClientSideTracking, PlayerTag.Poisoned);
                    // Records the day the poison was applied so HandleServerOnDiscussion can
                    // remove the tag on a later day.
                    poisonerPendingDeaths.Add(RSG.Tuple.Create<int, int>(ActiveGameState.Me.PendingTargetForClientSideTracking, dayNumber));
                }
                else
                {
                    Debug.LogWarningFormat("Unable to set client-side tracking icon for role: {0}", ActiveGameState.Me.CurrentRole.Id);
                }

                ActiveGameState.Me.PendingTargetForClientSideTracking = -1;
            }
        }

        // Clearing the list and refreshing removes the voter markers from the target menu.
        if (ActiveGameState.Me != null && ActiveGameState.Me.IsJester() && !ActiveGameState.Me.IsAlive && ActiveGameState.Me.NonInnocentVoters.Count > 0)
        {
            ActiveGameState.Me.NonInnocentVoters.Clear();
            TargetMenuController.RefreshList();
        }
    }

    /// <summary>
    /// Day handler: disables the single-target button, picks the target filter from the day-ability
    /// tags the same way HandleServerOnNight does for night tags, and closes the aux menu and taunt
    /// menu.
    /// </summary>
    void HandleServerOnDay(int dayNumber)
    {
        SingleTargetMenu.Disable();

        // Jesters who do not die by lynching cannot use their ability after dying
        if (!ActiveGameState.Me.IsAlive && ActiveGameState.Me.IsJester() && ActiveGameState.Me.AbilitiesRemaining > 0)
        {
            ActiveGameState.Me.AbilitiesRemaining = 0;
        }

        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.DayAbility) || ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.PostDeathDayAbility))
        {
            if (ActiveGameState.Me.AbilitiesRemaining > 0)
            {
                bool isRestricted = false;
                if (ActiveGameState.Me.IsAlive)
                {
                    if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.DayAbility))
                    {
                        isRestricted = true;
                    }
                }
                else
                {
                    if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.PostDeathDayAbility))
                    {
                        isRestricted = true;
                    }
                }

                if (isRestricted)
                {
                    TargetMenuFilters.TargetToggle.isOn = true;
                }
                else
                {
                    TargetMenuFilters.AllToggle.isOn = true;
                }
            }
            else
            {
                TargetMenuFilters.AllToggle.isOn = true;
            }
        }
        else
        {
            TargetMenuFilters.AllToggle.isOn = true;
        }
        
        HideTargetMenu();

        if (m_auxTargetMenuGO != null)
        {
            m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>().Hide();
        }

        if (TauntMenu.isActiveAndEnabled)
        {
            TauntMenu.Hide();
        }

        TargetMenuController.RefreshList();
    }

    /// <summary>
    /// Builds the who-died panel for deaths that were not lynchings (lynchings go through
    /// HandleServerOnPlayerLynched), then starts the timed will, death note and role reveal
    /// sequence.
    /// </summary>
    void HandleServerOnPlayerDied(Player player)
    {
        WhoDiedAndHowPanel.Reset();

        if (!player.DeathInfo.WasLynched)
        {
            GameRules gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();

            // Day music is restarted only when it is not already playing, so several deaths in a
            // row do not restart the track.
            if (!IsMusicPlaying("Sound/Game/DayMusic"))
            {
                StopMusic();
                PlayMusic("Sound/Game/DayMusic", true);
            }

            // set up name
            string playerName = l10n("GUI_XDIED_LAST_NIGHT").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(player.Position, true));
            WhoDiedAndHowPanel.NameLabel.SetText(playerName);

            // Gender...
            string charGender = l10n(GlobalServiceLocator.CharacterService.GetCharacterGenderStringTableKey(player.CharacterId));

            // set up how
            for (int i = 0; i < player.DeathInfo.How.Count; i++)
            {
                string deathReasonString = "";
                // Only the first reason, and the second when there are exactly two, get text.
                // Example with two reasons: index 0 uses the "_2" key and goes to SetHow, index 1
                // uses the "_1" key and goes to SetAdditionalText. With three reasons indexes 1
                // and 2 keep empty text but still set their icons.
                if (i == 0 || (i == 1 && player.DeathInfo.How.Count == 2))
                {
                    if (i == 0)
                    {
                        deathReasonString = l10n("GUI_XDIED_REASON" + player.DeathInfo.How[i] + "_2");
                    }
                    else
                    {
                        deathReasonString = l10n("GUI_XDIED_REASON" + player.DeathInfo.How[i] + "_1");
                    }
                    deathReasonString = deathReasonString.Replace("%gender%", charGender);
                }
                    
                Sprite killerIcon = null;
                // Killers missing from the game rules leave %role% unreplaced and the icon null.
                if (gameRules.Killers.ContainsKey(player.DeathInfo.How[i]))
                {
                    Killer killerData = gameRules.Killers[player.DeathInfo.How[i]];

                    if (!string.IsNullOrEmpty(killerData.Name))
                    {
                        string killerRoleMarkup = string.Format("<color=#{0}><b>{1}</b></color>", ColorUtility.ToHtmlStringRGB(killerData.NameColor), killerData.Name);
                        deathReasonString = deathReasonString.Replace("%role%", killerRoleMarkup);
                    }

                    killerIcon = RoleAbilityAtlas.GetSprite(killerData.IconName);
                }

                if (i == 0)
                {
                    // first Reason
                    WhoDiedAndHowPanel.SetHow(deathReasonString);
                }
                    
                if (i == 1 && player.DeathInfo.How.Count == 2)
                {
                    // second Reason
                    WhoDiedAndHowPanel.SetAdditionalText(deathReasonString);
                }

                // Every reason index gets an icon slot, even when its text is empty.
                WhoDiedAndHowPanel.SetAdditionalIcon(i, killerIcon);
            }

            // Example: three reasons produce GUI_ADDITIONAL_KILLERS formatted with the gender
            // string and 2, the count of killers besides the first.
            if (player.DeathInfo.How.Count > 2)
            {
                // more than two reasons
                WhoDiedAndHowPanel.SetAdditionalText(string.Format(l10n("GUI_ADDITIONAL_KILLERS"), charGender, player.DeathInfo.How.Count - 1));
            }

            // The cutout is triggered only for the first death announced this day; later deaths
            // reuse the visible cutout.
            if (!showingWhoDied_)
            {
                WhoDiedCutout.SetTrigger("Next");
                showingWhoDied_ = true;
            }

            WhoDiedAndHowPanel.Show();

            // The reveal sequence starts after the notice_who_died delay so the panel is read
            // first.
            StartCoroutine(TellLastWillDeathNoteRole(player, ActiveGameState.GameMode.TimingProfile["notice_who_died"]));
        }
    }

    /// <summary>
    /// Discussion start: switches music, resets the who-died cutout, announces the day and drops
    /// poison tags recorded on earlier days before refreshing the target menu.
    /// </summary>
    protected virtual void HandleServerOnDiscussion()
    {
        StopMusic();
        PlayMusic("Sound/Game/DiscussionMusic");

        RefreshSingleTargetMenuState();

        if (showingWhoDied_)
        {
            showingWhoDied_ = false;
            WhoDiedCutout.SetTrigger("Reset");
        }

        HeaderMessage.ShowMessage(l10n("GUI_DAY_NUMBER") + " " + ActiveGameState.DayNumber, 3f);

        // Removes every pending poison whose recorded day is before the current day. Example: an
        // entry (5, 3) survives discussion on day 3 but on day 4 player 5's Poisoned tag is unset
        // and the entry removed. The loop searches again after each removal, so all older entries
        // go.
        RSG.Tuple<int, int> foundPoisonerPendingDeath = poisonerPendingDeaths.FindLast(d => d.Item2 < ActiveGameState.DayNumber);
        if (foundPoisonerPendingDeath != null)
        {
            // Unset all player tags older than current day
            while (foundPoisonerPendingDeath != null)
            {
                int foundPlayerPosition = foundPoisonerPendingDeath.Item1;

                GlobalServiceLocator.GameService.UnsetPlayerTag(foundPlayerPosition, PlayerTag.Poisoned);

                poisonerPendingDeaths.Remove(foundPoisonerPendingDeath);

                foundPoisonerPendingDeath = poisonerPendingDeaths.FindLast(d => d.Item2 < ActiveGameState.DayNumber);
            }
        }

        TargetMenuController.RefreshList();
        ShowTargetMenu();
    }

    /// <summary>
    /// Starts a voting round: shows the server's remaining time, switches the filter to All and
    /// shows how many votes are needed for the rest of the round.
    /// </summary>
    protected virtual void HandleServerOnVoting(int timeLeft)
    {
        StopMusic();
        PlayMusic("Sound/Game/VotingMusic");

        TimerPanel.gameObject.SetActive(true);
        TimerPanel.SetTime(timeLeft);

        // All alive players
        TargetMenuFilters.AllToggle.isOn = true;

        // The first trial of the day shows an extra 3-second header, so the votes message loses
        // those 3 seconds as well as 1. Example: timeLeft 30 on the first trial shows the votes
        // message for 26 seconds; later trials that day show it for 29.
        trialCount_++;
        timeLeft -= 1;

        if (trialCount_ == 1)
        {
            HeaderMessage.ShowMessage(l10n("GUI_TRIAL_WILL_BEGIN"), 3f);
            timeLeft -= 3;
        }

        // Alive count divided by two, rounded down, plus one: 7 alive players need 4 votes, 8
        // alive need 5. The integer division already truncates before FloorToInt.
        int votesRequired = Mathf.FloorToInt(ActiveGameState.Players.FindAll(p => p.IsAlive).Count / 2) + 1;
        HeaderMessage.ShowMessage(l10n("GUI_XVOTES_ARE_NEEDED").Replace("%number%", votesRequired.ToString()), timeLeft);

        TargetMenuController.RefreshList();
    }

    protected virtual void HandleServerOnDefenseTransition()
    {
        StopMusic();
        PlaySound("Sound/Game/ChurchBell");

        TargetMenuController.RefreshList();

        HeaderMessage.ShowMessage(
            l10n("GUI_TOWN_PUT_THEM_ON_TRIAL").Replace(
                "%name%",
                GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(ActiveGameState.PlayerOnTrial.Position, true)),
            3f,
            true);
    }

    /// <summary>
    /// The second message fills the rest of the defense phase: the defense timing minus the 3
    /// seconds given to the first.
    /// </summary>
    void HandleServerOnStartDefense()
    {
        StopMusic();
        PlayMusic("Sound/Game/Judgement");

        HeaderMessage.ShowMessage(l10n("GUI_XSTART_DEFENSE_P1").Replace("%name%",
            GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(ActiveGameState.PlayerOnTrial.Position, true)),
            3f);
        HeaderMessage.ShowMessage(l10n("GUI_START_DEFENSE_P2"), ActiveGameState.GameMode.TimingProfile["defense"] - 3f);
    }

    /// <summary>
    /// The judgement panel and scrim are shown only to living players who are not on trial.
    /// </summary>
    void HandleServerOnStartJudgement()
    {
        DefendPanel.Hide();

        if (ActiveGameState.TrialPosition != ActiveGameState.Me.Position && ActiveGameState.Me.IsAlive)
        {
            JudgementPlayerNameLabel.SetText(l10n("GUI_TOWN_MAY_VOTE_ON_THEM").Replace("%name%", GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(ActiveGameState.PlayerOnTrial.Position, true)));
            JudgementPanel.gameObject.SetActive(true);
            ScrimPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the judgement UI, then shows the verdict with %x% as guilty and %y% as innocent votes,
    /// followed by the last-words prompt for the last_words duration.
    /// </summary>
    void HandleServerOnGuilty(int innocentVotes, int guiltyVotes)
    {
        JudgementPanel.gameObject.SetActive(false);
        ScrimPanel.SetActive(false);

        string message = l10n("GUI_TOWN_DECIDED_TO_LYNCH_THEM").
            Replace("%name%", GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(ActiveGameState.PlayerOnTrial.Position, true)).
            Replace("%x%", guiltyVotes.ToString()).
            Replace("%y%", innocentVotes.ToString());

        HeaderMessage.ShowMessage(message, ActiveGameState.GameMode.TimingProfile["notice_judgement"]);
        HeaderMessage.ShowMessage(l10n("GUI_DO_YOU_HAVE_LAST_WORDS"), ActiveGameState.GameMode.TimingProfile["last_words"]);
    }

    /// <summary>
    /// For a pardon the placeholders swap: %x% is innocent votes and %y% guilty votes.
    /// </summary>
    void HandleServerOnInnocent(int innocentVotes, int guiltyVotes)
    {
        JudgementPanel.gameObject.SetActive(false);
        ScrimPanel.SetActive(false);

        HeaderMessage.ShowMessage(
            l10n("GUI_TOWN_DECIDED_TO_PARDON_THEM").
                Replace("%name%",
                    GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(ActiveGameState.PlayerOnTrial.Position, true)).
                Replace("%x%", innocentVotes.ToString()).
                Replace("%y%", guiltyVotes.ToString()),
            3f);
    }

    void HandleServerTellLastWill(Player player)
    {
    }

    void HandleServerOnDeathNote(Player player)
    {
        
    }

    /// <summary>
    /// The local player died: the role card is hidden, tracking tags this role placed are cleared
    /// (a dead tracker no longer acts on them), and at night the attacked flash and blood animation
    /// play.
    /// </summary>
    void HandleServerOnUserDied()
    {
        RoleCard.gameObject.SetActive(false);

        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
        {
            ActiveGameState.Me.PendingTargetForClientSideTracking = -1;

            if (ActiveGameState.Me.IsHexmaster())
            {
                GlobalServiceLocator.GameService.UnsetPlayerTagOnAllPlayers(PlayerTag.Hexed);
            }
            else if (ActiveGameState.Me.IsArsonist())
            {
                GlobalServiceLocator.GameService.UnsetPlayerTagOnAllPlayers(PlayerTag.Doused);
            }
            else if (ActiveGameState.Me.IsTrapper())
            {
                ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);
                ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
                ActiveGameState.Me.Tags.Unset(PlayerTag.TrapBeingBuilt);
            }
            else if (ActiveGameState.Me.IsPoisoner())
            {
                GlobalServiceLocator.GameService.UnsetPlayerTagOnAllPlayers(PlayerTag.Poisoned);
            }
            else
            {
                Debug.LogWarningFormat("Unable to set client-side tracking icon for role: {0}", ActiveGameState.Me.CurrentRole.Id);
            }
        }

        if (ActiveGameState.CurrentPhase == GameState.Phase.Night)
        {
            DisplayAttackedScreen();
        }
    }

    /// <summary>
    /// Restores the role card, plays the revive flash and sends the saved MyLastWill back to the
    /// service.
    /// </summary>
    void HandleServerOnBroughtBackToLife()
    {
        RoleCard.gameObject.SetActive(true);
        DisplayRevivedScreen();
        GlobalServiceLocator.GameService.SetLastWill(ActiveGameState.Me.MyLastWill);
    }

    /// <summary>
    /// A role change rebuilds everything tied to the role: role details, death note panel
    /// visibility, aux and single-target menus.
    /// </summary>
    void HandleServerOnRoleChanged(Player player)
    {
        SetRoleDetails(player);
        DeathNotePanel.SetActive(player.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.Always);
        InitAuxTargetMenu();
        InitSingleTargetMenu();
        RefreshSingleTargetMenuState();
    }

    protected virtual void HandleServerOnCovenGotNecronomicon(int position)
    {
        // && binds tighter than ||, so this reads (holds the Necronomicon and the note needs it)
        // or the note is always available.
        bool noteAvailable = (ActiveGameState.Me.Tags.IsSet(PlayerTag.Necronomicon) && ActiveGameState.Me.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.WithNecronomicon || ActiveGameState.Me.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.Always);
        DeathNotePanel.gameObject.SetActive(noteAvailable);

        TargetMenuController.RefreshList();
        RefreshSingleTargetMenuState();

        // A living holder of the Necronomicon gets the role's enhanced attack and defense, and the
        // role card is redrawn with them.
        if (ActiveGameState.Me.IsAlive)
        {
            if (ActiveGameState.Me.Tags.IsSet(PlayerTag.Necronomicon))
            {
                ActiveGameState.Me.AttackType = ActiveGameState.Me.CurrentRole.AttackTypeWithEnhancement;
                ActiveGameState.Me.DefenseType = ActiveGameState.Me.CurrentRole.DefenseTypeWithEnhancement;

                RoleCard.SetRoleDetails(ActiveGameState.Me);
            }
        }
    }

    protected virtual void HandleServerOnNecronomiconChangedHands(int lostPosition, int gainedPosition)
    {
        bool noteAvailable = (ActiveGameState.Me.Tags.IsSet(PlayerTag.Necronomicon) && ActiveGameState.Me.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.WithNecronomicon || ActiveGameState.Me.CurrentRole.NoteAvailable == Role.MurderNoteAvailability.Always);
        DeathNotePanel.gameObject.SetActive(noteAvailable);

        TargetMenuController.RefreshList();
        RefreshSingleTargetMenuState();
    }

    void HandleServerOnPlayerLynched(Player player)
    {
        StartCoroutine(TellPlayerLynched(player));
    }

    /// <summary>
    /// Announces the lynching for the execute time plus the character's extra death animation time,
    /// waits that long, then runs the will and role reveal steps; lynchings skip the death note
    /// step used for other deaths.
    /// </summary>
    IEnumerator TellPlayerLynched(Player player)
    {
        CharacterData characterData = GlobalServiceLocator.CharacterService.GetCharacterData(player);

        HeaderMessage.ShowMessage(l10n("GUI_LYNCH_USER_MAY_GOD_HAVE_MERCY_X").Replace("%name%", GetPlayerNameMarkup(player.Position)),
            ActiveGameState.GameMode.TimingProfile["execute"] + characterData.ExtraDeathAnimationTime);
        yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["execute"] + characterData.ExtraDeathAnimationTime);
        yield return TellLastWill(player);

        yield return RevealRole(player);
    }

    /// <summary>
    /// The single-target button shows as selected only when the first ability target matches what
    /// the button targets: Me for Self type, FixedTarget for Fixed type.
    /// </summary>
    protected virtual void HandleOnAbilityTargetsChanged(List<Player> abilityTargets)
    {
        TargetMenuController.RefreshList();

        bool isSelected = abilityTargets.Count > 0 && (
                (ActiveGameState.Me.CurrentRole.SingleTargetType == Role.SingleTargetMenuTarget.Self && abilityTargets[0] == ActiveGameState.Me) ||
                (ActiveGameState.Me.CurrentRole.SingleTargetType == Role.SingleTargetMenuTarget.Fixed && abilityTargets[0] == ActiveGameState.Me.FixedTarget)
            );
        SingleTargetMenu.SetSelected(isSelected);
    }

    /// <summary>
    /// A protected player can no longer keep a doused or poisoned marker from this role, so the tag
    /// is removed locally.
    /// </summary>
    protected void HandleServerOnGuardianAngelProtection(int position)
    {
        if (ActiveGameState.Me.IsArsonist())
        {
            GlobalServiceLocator.GameService.UnsetPlayerTag(position, PlayerTag.Doused);
        }
        else if (ActiveGameState.Me.IsPoisoner())
        {
            GlobalServiceLocator.GameService.UnsetPlayerTag(position, PlayerTag.Poisoned);
        }

        TargetMenuController.RefreshList();
    }

    protected void HandleOnTrapperTrapReady(TrapStatus status)
    {
        TargetMenuController.RefreshList();
    }

    /// <summary>
    /// Once the trapper's night ability fires, all three trap tags are cleared from the player.
    /// </summary>
    protected void HandleOnTrapperNightAbility(int roleId)
    {
        GlobalServiceLocator.GameService.ActiveGameState.Me.Tags.Unset(PlayerTag.TrapBeingBuilt);
        GlobalServiceLocator.GameService.ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
        GlobalServiceLocator.GameService.ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);

        TargetMenuController.RefreshList();
    }

    protected void HandleOnIgnoreStatusChanged(int playerPos, bool ignored)
    {
        TargetMenuController.RefreshList();
        RaiseOnRefreshNotification();
    }

    /// <summary>
    /// Queues every known achievement from the list (ids the service cannot resolve are skipped)
    /// and shows what can be shown now.
    /// </summary>
    private void HandleOnEarnedAchievements(List<int> achievements)
    {
        if (achievements != null && achievements.Count > 0)
        {
            foreach (int achievementId in achievements)
            {
                Achievements.Achievement achievement = GlobalServiceLocator.AchievementService.GetAchievement(achievementId);
                if (achievement != null)
                {
                    m_achievementsToShow.Add(achievement);
                }
            }

            if (m_achievementsToShow != null && m_achievementsToShow.Count > 0)
            {
                ShowAchievements();
            }
        }
    }

    /// <summary>
    /// Vote changes refresh only the affected target rows rather than the whole list; a changed
    /// vote refreshes both the old and the new target.
    /// </summary>
    protected virtual void HandleServerOnUserVoted(int sourcePosition, int targetPosition)
    {
        TargetMenuController.RefreshTarget(targetPosition);
    }

    protected virtual void HandleServerOnUserCanceledVote(int sourcePosition, int targetPosition)
    {
        TargetMenuController.RefreshTarget(targetPosition);
    }

    protected virtual void HandleServerOnUserChangedVote(int sourcePosition, int previousTargetPosition, int currentTargetPosition)
    {
        TargetMenuController.RefreshTarget(previousTargetPosition);
        TargetMenuController.RefreshTarget(currentTargetPosition);
    }

    void HandleServerOnMayorRevealed(int position)
    {
        TargetMenuController.RefreshList();
    }

    /// <summary>
    /// Music follows whether Me's position is among the winners; the winner panel and scrim are
    /// then shown, and a Blackmailed tag is cleared from Me.
    /// </summary>
    void HandleServerOnGameOver(int winningFaction, List<Player> winners)
    {
        Player foundWinner = winners.Find(player => player.Position == ActiveGameState.Me.Position);

        StopMusic();
        if (foundWinner != null)
        {
            PlayMusic("Sound/Game/VictoryMusic", true);
        }
        else
        {
            PlayMusic("Sound/Game/DefeatMusic", true);
        }

        SomeoneHasWonPanel.SetWinner(winningFaction);
        SomeoneHasWonPanel.gameObject.SetActive(true);

        ScrimPanel.SetActive(true);

        if (ActiveGameState.Me.Tags.IsSet(PlayerTag.Blackmailed))
        {
            ActiveGameState.Me.Tags.Unset(PlayerTag.Blackmailed);
        }
    }

    protected virtual void HandleServerOnUserDisconnected(Player player)
    {
        TargetMenuController.RefreshTarget(player.Position);
    }

    protected void HandleServerOnVIPTarget(int position)
    {
        TargetMenuController.RefreshList();
    }

    /// <summary>
    /// The role card is redrawn with the kill count only while kills is below 5.
    /// </summary>
    void HandleServerOnJuggernautKills(int kills)
    {
        if (kills < 5)
        {
            RoleCard.SetRoleDetails(ActiveGameState.Me, kills);
        }
    }

    /// <summary>
    /// Each pirate duel instantiates a new defense menu under SafeZone; its confirmed choice is
    /// echoed to the chatbox and chat log.
    /// </summary>
    void HandleServerOnPirateDuel()
    {
        PirateMenuController defender = Instantiate<PirateMenuController>(PirateDefensePrefab);
        defender.gameObject.GetComponent<RectTransform>().SetParent(SafeZone, false);
        defender.OnConfirmed += (selection) =>
        {
            // A selection of 0 builds the same notice key as selection 1.
            if (selection == 0)
            {
                selection = 1;
            }

            string msg = l10n("GUI_PIRATE_DEFEND" + selection + "NOTICE");
            ChatboxController.AddMessage(msg);
            ChatlogController.AddMessage(msg);
        };
    }

    void HandleServerOnDuelTarget(int position)
    {
        PirateMenuController attacker = Instantiate<PirateMenuController>(PirateAttackPrefab);
        attacker.gameObject.GetComponent<RectTransform>().SetParent(SafeZone, false);
        attacker.OnConfirmed += (selection) =>
        {
            if (selection == 0)
            {
                selection = 1;
            }

            string msg = l10n("GUI_PIRATE_ATTACK" + selection + "NOTICE").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(position));
            ChatboxController.AddMessage(msg);
            ChatlogController.AddMessage(msg);
        };
    }

    void HandleServerOnResurrection(int position)
    {
        StartCoroutine(NotifyResurrection(position));
    }

    /// <summary>
    /// Waits 4 seconds when the who-died panel is showing, then plays a sound, posts the
    /// resurrection to chat and log, and shows a header notice for notice_resurrection.
    /// </summary>
    IEnumerator NotifyResurrection(int position)
    {
        if (showingWhoDied_)
        {
            yield return new WaitForSeconds(4);
        }

        PlaySound("Sound/Home/RankedQueueSound");

        string stringKey = "GUI_HAS_BEEN_RESURRECTED";

        string msg1 = l10n(stringKey).Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(position));
        ChatboxController.AddMessage(msg1, l10nStyle(stringKey));
        ChatlogController.AddMessage(msg1, l10nStyle(stringKey));

        string msg2 = l10n("GUI_WAS_BROUGHT_BACK_TO_LIFE").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(position, true));

        HeaderMessage.ShowMessage(msg2, ActiveGameState.GameMode.TimingProfile["notice_resurrection"], true);
    }

    /// <summary>
    /// Reacts to numbered string table messages. For tracking roles the listed ids clear the
    /// pending target so the day transition does not tag it; the role branches below are exclusive,
    /// so only one of them can run per message.
    /// </summary>
    void HandleOnStringTableMessage(int id)
    {
        if (ActiveGameState.Me != null)
        {
            if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
            {
                bool isTargetUpdatingAbilityUsed = false;
                switch (id)
                {
                    case 8:
                    case 78:
                    case 108:
                    case 164:
                    case 165:
                        isTargetUpdatingAbilityUsed = true;
                        break;
                    default:
                        break;
                }

                if (isTargetUpdatingAbilityUsed)
                {
                    ActiveGameState.Me.PendingTargetForClientSideTracking = -1;
                }
            }

            // Arsonist while alive: 12 sets and 92 removes the Doused tag on the player's own
            // position.
            if (ActiveGameState.Me.IsArsonist() && ActiveGameState.Me.IsAlive)
            {
                if (id == 12)
                {
                    GlobalServiceLocator.GameService.SetPlayerTag(ActiveGameState.Me.Position, PlayerTag.Doused);
                }
                else if (id == 92)
                {
                    GlobalServiceLocator.GameService.UnsetPlayerTag(ActiveGameState.Me.Position, PlayerTag.Doused);
                }
            }
            else if (ActiveGameState.Me.IsTrapper())
            {
                // Trapper: 162 clears TrapSet; 78 promotes TrapReady to TrapSet, matching the
                // day-transition rule.
                if (id == 162)
                {
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapSet);
                }
                else if (id == 78 && ActiveGameState.Me.Tags.IsSet(PlayerTag.TrapReady))
                {
                    ActiveGameState.Me.Tags.Unset(PlayerTag.TrapReady);
                    ActiveGameState.Me.Tags.Set(PlayerTag.TrapSet);
                }
            }
            else if (ActiveGameState.Me.IsPoisoner() && ActiveGameState.Me.IsAlive)
            {
                // Poisoner while alive: 130, 131 and 134 remove the Poisoned tag on the own
                // position; 132 and 135 set it.
                if (id == 130 || id == 131 || id == 134)
                {
                    GlobalServiceLocator.GameService.UnsetPlayerTag(ActiveGameState.Me.Position, PlayerTag.Poisoned);
                }
                else if (id == 132 || id == 135)
                {
                    GlobalServiceLocator.GameService.SetPlayerTag(ActiveGameState.Me.Position, PlayerTag.Poisoned);
                }
            }
            else if (ActiveGameState.Me.IsWitch() && ActiveGameState.Me.IsAlive)
            {
                if (ActiveGameState.Me.IsAlive)
                {
                    // Witch: 42 gives the enhanced defense and redraws the role card.
                    if (id == 42)
                    {
                        ActiveGameState.Me.DefenseType = ActiveGameState.Me.CurrentRole.DefenseTypeWithEnhancement;

                        RoleCard.SetRoleDetails(ActiveGameState.Me);
                    }
                }
            }
            else if (ActiveGameState.Me.IsPirate())
            {
                // Pirate: 171 clears the duel-target flag from every player.
                if (id == 171)
                {
                    foreach (Player player in ActiveGameState.Players)
                    {
                        if (player.IsCurrentPirateDuelTarget)
                        {
                            player.IsCurrentPirateDuelTarget = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timed reveal after a non-lynch death. With delay 5, the sequence waits 5 seconds, runs the
    /// will step, then if a death note exists shows a 3-second header and the note for
    /// notice_death_note minus 3 seconds before closing it, and finally reveals the role.
    /// </summary>
    IEnumerator TellLastWillDeathNoteRole(Player player, float delay)
    {
        yield return new WaitForSeconds(delay);

        yield return TellLastWill(player);

        if (!string.IsNullOrEmpty(player.DeathNote))
        {
            HeaderMessage.ShowMessage(l10n("GUI_FOUND_DEATH_NOTE"), 3f, true);
            yield return new WaitForSeconds(3f);

            ShowDeathNote(player.DeathNote, true, false, player.DeathNoteType);
            yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_death_note"] - 3f);

            HideDeathNote();
        }

        yield return RevealRole(player);
    }

    /// <summary>
    /// A will is shown only when it is non-empty and the role is known; otherwise the no-will
    /// message goes to chat, log and header and the step lasts 3 seconds.
    /// </summary>
    IEnumerator TellLastWill(Player player)
    {
        if (!string.IsNullOrEmpty(player.LastWill) && player.IsRoleKnown)
        {
            HeaderMessage.ShowMessage(l10n("GUI_FOUND_WILL"), 3f, true);
            yield return new WaitForSeconds(3f);

            ShowLastWill(WhoDiedLastWill, player, false, true, false);
            // The will stays up for notice_last_will minus 0.75 seconds, then HideLastWill closes
            // it with false.
            yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_last_will"] - 0.75f);

            HideLastWill();
        }
        else
        {
            string stringKey2 = "GUI_FOUND_NO_WILL";

            string noWillMessage = l10n(stringKey2);

            ChatboxController.AddMessage(noWillMessage, l10nStyle(stringKey2));
            ChatlogController.AddMessage(noWillMessage, l10nStyle(stringKey2));

            HeaderMessage.ShowMessage(l10n("GUI_FOUND_NO_WILL"), 3f, true);
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// Shows the role or the could-not-determine text, waits notice_role_reveal, moves the player
    /// to the graveyard, then clears tracking tags the local role had placed on that player.
    /// </summary>
    IEnumerator RevealRole(Player player)
    {
        // display detailed death info...
        WhoDiedAndHowPanel.Role = player.CurrentRole;

        string roleMarkup = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(player.CurrentRole.Color), player.CurrentRole.Name);

        if (player.IsRoleKnown)
        {
            WhoDiedAndHowPanel.RoleLabel.SetText(l10n("GUI_XROLE_WAS_Y").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(player.Position, true)).Replace("%role%", roleMarkup));
        }
        else
        {
            WhoDiedAndHowPanel.RoleLabel.SetText(l10n("GUI_WE_COULD_NOT_DETERMINE_XROLE").Replace("%name%", GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(player.Position, true)));
        }


        WhoDiedAndHowPanel.ShowRole(player.IsRoleKnown);

        yield return new WaitForSeconds(ActiveGameState.GameMode.TimingProfile["notice_role_reveal"]);

        GlobalServiceLocator.GameService.SetPlayerInGraveyard(player, true);

        if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
        {
            if (ActiveGameState.Me.IsArsonist())
            {
                GlobalServiceLocator.GameService.UnsetPlayerTag(player.Position, PlayerTag.Doused);
            }
            else if (ActiveGameState.Me.IsPoisoner())
            {
                GlobalServiceLocator.GameService.UnsetPlayerTag(player.Position, PlayerTag.Poisoned);

                // Removes every pending poison entry for the dead player's position, since one
                // position can have several.
                RSG.Tuple<int, int> foundPoisonerPendingDeath = poisonerPendingDeaths.FindLast(d => d.Item1 == player.Position);
                while (foundPoisonerPendingDeath != null)
                {
                    poisonerPendingDeaths.Remove(foundPoisonerPendingDeath);
                    foundPoisonerPendingDeath = poisonerPendingDeaths.FindLast(d => d.Item1 == player.Position);
                }
            }
            else if (ActiveGameState.Me.IsTrapper())
            {
                // Only the local trapper's own TrapSet is cleared, and only when the dead player
                // is the trapper.
                if (player.Tags.IsSet(PlayerTag.TrapSet) && ActiveGameState.Me.Position == player.Position)
                {
                    player.Tags.Unset(PlayerTag.TrapSet);
                }
            }
        }

        TargetMenuController.RefreshList();
        RaiseOnRefreshNotification();
    }

    /// <summary>
    /// Hides the menu first, then sends the taunt for the chosen target position and taunt id.
    /// </summary>
    public void HandleTauntChosen(TauntItem taunt)
    {
        TauntMenu.Hide();
        GlobalServiceLocator.GameService.Taunt(taunt.target.Position, taunt.data.Id);
    }

    #endregion

    #region Target Menu

    /// <summary>
    /// Rebuilds the target menu with one entry per player in ActiveGameState.Players. The action
    /// panel prefab depends on the local player's role, so every entry uses the same prefab;
    /// non-mobile platforms pass an inline panel prefab as well.
    /// </summary>
    protected virtual void PopulateTargetMenu()
    {
        TargetMenuController.Clear();

        foreach (Player player in ActiveGameState.Players)
        {
            ActionPanelController actionPanelPrefab;
            RoleActionPanelConfig.ActionPanelItem foundRoleActionPanel = RoleActionPanelConfig.ActionPanelPrefabs.Find(item => item.RoleId == ActiveGameState.Me.CurrentRole.Id);
            if (foundRoleActionPanel != null)
            {
                actionPanelPrefab = foundRoleActionPanel.ActionPanelPrefab;
            }
            else
            {
                actionPanelPrefab = RoleActionPanelConfig.ActionPanelDefaultPrefab;
            }

            if (GlobalServiceLocator.ApplicationService.IsMobilePlatform)
            {
                TargetMenuController.AddItem(actionPanelPrefab, new Target(ActiveGameState, player.Position));
            }
            else
            {
                ActionPanelController inlineActionPanelPrefab;
                RoleActionPanelConfig.ActionPanelItem foundInlineRoleActionPanel = InlineRoleActionPanelConfig.ActionPanelPrefabs.Find(item => item.RoleId == ActiveGameState.Me.CurrentRole.Id);

                if (foundInlineRoleActionPanel != null)
                {
                    inlineActionPanelPrefab = foundInlineRoleActionPanel.ActionPanelPrefab;
                }
                else
                {
                    inlineActionPanelPrefab = InlineRoleActionPanelConfig.ActionPanelDefaultPrefab;
                }

                TargetMenuController.AddItem(actionPanelPrefab, new Target(ActiveGameState, player.Position), inlineActionPanelPrefab);
            }
        }
    }

    public void HideTargetMenu()
    {
    }

    public void ShowTargetMenu()
    {
    }

    /// <summary>
    /// readOnly decides which text is shown: another player's LastWill for read-only views, the
    /// editable MyLastWill otherwise. Both normalise "\r\n" and "\r" to "\n" so the text matches
    /// what HandleSaveWill stores.
    /// </summary>
    public void ShowLastWill(LastWillController willController, Player player, bool closeable, bool readOnly, bool sendToChatEnabled)
    {
        if (readOnly)
        {
            willController.ReadOnly = readOnly;
            willController.CloseEnabled = closeable;
            willController.Text = player.LastWill.Replace("\r\n", "\n").Replace("\r", "\n");
            willController.SendToChatEnabled = sendToChatEnabled;
            willController.PlayerNameLabel.SetText(player.Name);

            willController.gameObject.SetActive(true);
            willController.Show();
        }
        else
        {
            willController.ReadOnly = readOnly;
            willController.CloseEnabled = closeable;
            willController.Text = player.MyLastWill.Replace("\r\n", "\n").Replace("\r", "\n");
            willController.SendToChatEnabled = sendToChatEnabled;
            willController.PlayerNameLabel.SetText(player.Name);

            willController.gameObject.SetActive(true);
            willController.Show();
        }
    }

    /// <summary>
    /// Closes the announcement will with false, so no save happens for it.
    /// </summary>
    private void HideLastWill()
    {
        WhoDiedLastWill.Close(false);
    }

    /// <summary>
    /// Read-only notes go to m_currentDeathNote and the own editable note to m_myDeathNote. Each is
    /// created only when its field is null or destroyed (Unity's bool conversion), so calling again
    /// while one is open leaves its text unchanged.
    /// </summary>
    public void ShowDeathNote(string text, bool readOnly, bool closeable, DeathNoteType type)
    {
        if (readOnly)
        {
            if (!m_currentDeathNote)
            {
                m_currentDeathNote = Instantiate(DeathNotePrefabs[type]);
                m_currentDeathNote.GetComponent<RectTransform>().SetParent(SafeZone, false);

                m_currentDeathNote.ReadOnly = readOnly;
                m_currentDeathNote.CloseEnabled = closeable;
                m_currentDeathNote.Text = text;
                m_currentDeathNote.Show();
            }
        }
        else
        {
            if (!m_myDeathNote)
            {
                m_myDeathNote = Instantiate(DeathNotePrefabs[type]);
                m_myDeathNote.GetComponent<RectTransform>().SetParent(SafeZone, false);

                m_myDeathNote.ReadOnly = readOnly;
                m_myDeathNote.CloseEnabled = closeable;
                m_myDeathNote.Text = text;
                m_myDeathNote.Show();

                if (!readOnly)
                {
                    // Closing with true saves the note's current text through SetMurderNote and
                    // posts the saved message.
                    m_myDeathNote.OnClosed += (saveDeathNote) =>
                    {
                        if (saveDeathNote)
                        {
                            GlobalServiceLocator.GameService.SetMurderNote(m_myDeathNote.Text);

                            string resultMsg = l10n("GUI_DEATH_NOTE_SAVED");
                            ChatboxController.AddMessage(resultMsg);
                        }
                    };
                }
            }
        }
    }

    /// <summary>
    /// Replaces the aux ability menu: any old instance is destroyed first, so after a role change
    /// there is never more than one. Roles with no AuxAbilityMenu name, a missing prefab or no
    /// SafeZone end with m_auxTargetMenuGO null.
    /// </summary>
    void InitAuxTargetMenu()
    {
        if (m_auxTargetMenuGO != null)
        {
            Destroy(m_auxTargetMenuGO);
            m_auxTargetMenuGO = null;
        }

        if (!string.IsNullOrEmpty(ActiveGameState.Me.CurrentRole.AuxAbilityMenu))
        {
            AuxAbilityMenuController prefab = AuxAbilityMenus[ActiveGameState.Me.CurrentRole.AuxAbilityMenu];
            if (prefab != null && SafeZone != null)
            {
                m_auxTargetMenuGO = Instantiate(prefab.gameObject);
                m_auxTargetMenuGO.transform.SetParent(SafeZone, false);

                AuxAbilityMenuController controller = m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>();
                controller.ActiveGameState = ActiveGameState;

                controller.OnChatFeedback += OnAuxTargetControllerChatFeedback;

                // Cancelling in the aux menu cancels target slot 1 and posts the changed-mind
                // message.
                controller.OnCanceled += () =>
                {
                    GlobalServiceLocator.GameService.CancelTarget(1);
                    OnTargetSelectionCompleted(null, controller.HadPreviousTarget);
                };

                // A menu that reports HasCustomChatFeedback writes its own feedback, so the
                // standard completion message is skipped.
                controller.OnConfirmed += (player) =>
                {
                    if (!controller.HasCustomChatFeedback)
                    {
                        OnTargetSelectionCompleted(player, controller.HadPreviousTarget);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Shows the single-target button only for roles that enable it. The verb uses
    /// GUI_ROLE_ABILITY_VERB_{id}_SINGLE when that key exists and falls back to the key without the
    /// suffix; without a "targetsingle" icon the icon and verb stay unset.
    /// </summary>
    void InitSingleTargetMenu()
    {
        Player myPlayer = ActiveGameState.Me;

        if (myPlayer.CurrentRole.SingleTargetMenuEnabled)
        {
            SingleTargetMenu.gameObject.SetActive(true);

            SingleTargetMenu.AbilityUses = myPlayer.AbilitiesRemaining;

            if (myPlayer.CurrentRole.Icons.ContainsKey("targetsingle"))
            {
                SingleTargetMenu.SetRoleIcon(RoleAbilityAtlas.GetSprite(myPlayer.CurrentRole.Icons["targetsingle"]));

                string verbKey = "";
                if (GlobalServiceLocator.LocalizationService.StringExists("GUI_ROLE_ABILITY_VERB_" + myPlayer.CurrentRole.Id + "_SINGLE"))
                {
                    verbKey = "GUI_ROLE_ABILITY_VERB_" + myPlayer.CurrentRole.Id + "_SINGLE";
                }
                else
                {
                    verbKey = "GUI_ROLE_ABILITY_VERB_" + myPlayer.CurrentRole.Id;
                }

                SingleTargetMenu.SetRoleVerb(l10n(verbKey));
            }
            else
            {
                Debug.LogError("No 'targetsingle' Ability Icon defined!");
            }
        }
        else
        {
            SingleTargetMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Enables the single-target button when the action is currently valid and disables it
    /// otherwise.
    /// </summary>
    void RefreshSingleTargetMenuState()
    {
        bool isEnabled;
        if (ActiveGameState.Me.CurrentRole.SingleTargetMenuEnabled)
        {
            // Enabled when the role auto-selects and the player is alive, has uses left (any
            // nonzero count) and can target self; or when it targets self and can; otherwise a
            // Fixed role depends on whether FixedTarget is set and targetable.
            if ((ActiveGameState.Me.CurrentRole.SingleTargetMode == Role.SingleTargetMenuMode.AutoSelect &&
                 ActiveGameState.Me.IsAlive &&
                 ActiveGameState.Me.AbilitiesRemaining != 0 &&
                 ActiveGameState.Me.CanTarget(ActiveGameState, ActiveGameState.Me)) ||
                (ActiveGameState.Me.CurrentRole.SingleTargetType == Role.SingleTargetMenuTarget.Self &&
                 ActiveGameState.Me.CanTarget(ActiveGameState, ActiveGameState.Me)))
            {
                isEnabled = true;
            }
            else if (ActiveGameState.Me.CurrentRole.SingleTargetType == Role.SingleTargetMenuTarget.Fixed && ActiveGameState.Me.FixedTarget != null)
            {
                isEnabled = ActiveGameState.Me.CanTarget(ActiveGameState, ActiveGameState.Me.FixedTarget);
            }
            else
            {
                isEnabled = false;
            }
        }
        else
        {
            isEnabled = false;
        }

        if (isEnabled)
        {
            SingleTargetMenu.AbilityUses = ActiveGameState.Me.AbilitiesRemaining;
            SingleTargetMenu.Enable();
        }
        else
        {
            SingleTargetMenu.Disable();
        }
    }

    /// <summary>
    /// Closes only the read-only announcement note and clears its field; the own note in
    /// m_myDeathNote is untouched.
    /// </summary>
    void HideDeathNote()
    {
        if (m_currentDeathNote != null)
        {
            m_currentDeathNote.Close(false);
            m_currentDeathNote = null;
        }
    }

    /// <summary>
    /// Either selects or cancels. Selecting sends the position for slot 1 and, for tracking roles,
    /// remembers it as the pending target; cancelling (null target or cancelTarget true) clears the
    /// pending target, notifies faction members when a target was given, and cancels slot 1.
    /// </summary>
    void SelectTarget(Player target, bool cancelTarget = false, bool preventServerTargetNotification = false)
    {
        if (target != null && !cancelTarget)
        {
            GlobalServiceLocator.GameService.TargetPosition(1, target.Position, preventServerTargetNotification);

            if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
            {
                // An arsonist targeting its own seat keeps no pending target, so no Doused tag is
                // applied to itself at the day transition.
                if (ActiveGameState.Me.IsArsonist() && target.Position == ActiveGameState.Me.Position)
                {
                    //if we're dousing ourselves, don't set up a pending target
                    ActiveGameState.Me.PendingTargetForClientSideTracking = -1;
                }
                else
                {
                    ActiveGameState.Me.PendingTargetForClientSideTracking = target.Position;
                }
            }

            // Auto-select roles have the button disabled once a target is chosen.
            if (ActiveGameState.Me.CurrentRole.SingleTargetMode == Role.SingleTargetMenuMode.AutoSelect)
            {
                SingleTargetMenu.Disable();
            }
        }
        else
        {
            int abilityTargetPos = -1;
            if (target != null)
            {
                abilityTargetPos = target.Position;
            }

            if (ActiveGameState.Me.CurrentRole.Tags.IsSet(RoleTag.ClientSideTargetTracking))
            {
                ActiveGameState.Me.PendingTargetForClientSideTracking = -1;
            }

            if (abilityTargetPos > -1)
            {
                // Only roles of faction 2, 3 or 4 send the faction notification, with 2 as its
                // second argument.
                if (ActiveGameState.Me.CurrentRole.Faction == 2 ||
                    ActiveGameState.Me.CurrentRole.Faction == 3 ||
                    ActiveGameState.Me.CurrentRole.Faction == 4)
                {
                    Debug.Log("Notifying faction members of cancellation.");
                    GlobalServiceLocator.GameService.SetFactionTarget(target.Position, 2);
                }
            }

            GlobalServiceLocator.GameService.CancelTarget(1);
        }
    }

    /// <summary>
    /// Updates the role label and card, and enables the faction tab with its icon for any faction
    /// other than 0.
    /// </summary>
    void SetRoleDetails(Player player)
    {
        RoleNameLabel.SetText(player.CurrentRole.Name);
        RoleNameLabel.color = player.CurrentRole.Color;

        RoleCard.SetRoleDetails(player);

        GameRules gameRules = GlobalServiceLocator.GameRulesService.GetGameRules();

        if (player.CurrentRole.Faction != 0)
        {
            TargetMenuFilters.SetFactionTabEnabled(true);

            if (gameRules.Factions.ContainsKey(player.CurrentRole.Faction))
            {
                string iconName = gameRules.Factions[player.CurrentRole.Faction].Icon;
                TargetMenuFilters.SetFactionIcon(FactionIconAtlas.GetSprite(iconName));
            }
            else
            {
                Debug.LogErrorFormat("Faction Icon Not Set for Faction {0}", player.CurrentRole.Faction);
            }
        }
        else
        {
            TargetMenuFilters.SetFactionTabEnabled(false);
        }
    }

    /// <summary>
    /// In Toggle mode posts a message to chat and log describing the selection; other modes post
    /// nothing here.
    /// </summary>
    void OnTargetSelectionCompleted(Player target, bool hadPreviousTarget)
    {
        if (ActiveGameState.Me.CurrentRole.SingleTargetMode == Role.SingleTargetMenuMode.Toggle)
        {
            string message = "";

            if (target == null)
            {
                message = l10n("GUI_YOU_CHANGED_MIND");
            }
            else
            {
                string extraKey = hadPreviousTarget ? "X2" : "X1";

                string targetSuffixKey = "";
                if (ActiveGameState.Me == target)
                {
                    targetSuffixKey = "_SELF";
                }
                else if (ActiveGameState.Me.FixedTarget == target)
                {
                    targetSuffixKey = "_FIXED";
                }

                // The key combines role id, X1 or X2 and an optional suffix. Example: role Id 7
                // with a previous target aimed at FixedTarget builds
                // "GUI_ROLE_7_TARGETING_X2_FIXED".
                message = l10n(string.Format("GUI_ROLE_{0}_TARGETING_{1}{2}", ActiveGameState.Me.CurrentRole.Id.ToString(), extraKey, targetSuffixKey)).Replace("%target%", GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(target.Position));
            }

            ChatboxController.AddMessage(message);
            ChatlogController.AddMessage(message);
        }
    }

    /// <summary>
    /// On phase change an open taunt menu is refilled for its current target and hidden when no
    /// taunts fit the new phase.
    /// </summary>
    void RefreshTauntMenu()
    {
        if (TauntMenu.Drawer.IsShown && TauntMenu.CurrentTauntee != null)
        {
            RefreshTauntMenu(TauntMenu.CurrentTauntee);

            // Close Taunt Menu if there are no taunts available in the TauntMenu.
            if (TauntMenu.TauntList.Count < 1 && TauntMenu.isActiveAndEnabled)
            {
                TauntMenu.Hide();
            }
        }
    }

    /// <summary>
    /// Lists every owned taunt whose day or night flag matches a tauntable phase right now, with
    /// its owned quantity; taunt ids with no taunt data are skipped.
    /// </summary>
    void RefreshTauntMenu(Player target)
    {
        TauntMenu.CurrentTauntee = target;
        TauntMenu.TauntList.Clear();

        Dictionary<int, int> allTauntInventory = GlobalServiceLocator.UserService.Inventory.GetItems(UserItemType.Taunt);
        if (allTauntInventory != null)
        {
            foreach (KeyValuePair<int, int> kvp in allTauntInventory)
            {
                TauntData tauntData = GlobalServiceLocator.TauntService.GetTauntData(kvp.Key);
                if (tauntData != null)
                {
                    if ((tauntData.IsDayTaunt() && ActiveGameState.IsInTauntableDayPhase()) ||
                        (tauntData.IsNightTaunt() && ActiveGameState.IsInTauntableNightPhase()))
                    {
                        TauntItem item = new TauntItem();
                        item.quantity = kvp.Value;
                        item.data = tauntData;
                        item.target = target;

                        TauntMenu.TauntList.AddItem(item);
                    }
                }
            }
        }
    }

    #endregion

    #region Flash Screen

    /// <summary>
    /// Flashes the screen from the attacked start colour, shows the blood animation and turns it
    /// off again after 10 seconds.
    /// </summary>
    void DisplayAttackedScreen()
    {
        Color startColor = ExtensionMethods.ParseColor("#FF000000");
        StartCoroutine(FlashScreen(startColor));

        BloodAnimGO.SetActive(true);
        YouDiedBloodAnim.SetTrigger("Start");

        StartCoroutine(DeactivateBloodAnim());
    }

    void DisplayRevivedScreen()
    {
        Color startColor = ExtensionMethods.ParseColor("#FFFFFF00");
        StartCoroutine(FlashScreen(startColor));
    }

    /// <summary>
    /// Recolours the scrim, fades its alpha up to 0.8 over 0.1 seconds, down to 0 over 0.8 seconds,
    /// then restores the default look and hides it.
    /// </summary>
    IEnumerator FlashScreen(Color color)
    {
        scrimImage.color = color;

        ScrimPanel.SetActive(true);
        yield return DoFlash(0.8f, 0.1f);
        yield return DoFlash(0, 0.8f);
        ResetScrim();
    }

    /// <summary>
    /// Fades only the alpha of the scrim's current colour toward the given value over about
    /// duration seconds, one step per frame.
    /// </summary>
    public IEnumerator DoFlash(float alpha, float duration)
    {
        float totalTime = duration;
        float timeRemaining = duration;

        UnityEngine.Color fromColor = scrimImage.color;
        UnityEngine.Color toColor = scrimImage.color;

        toColor.a = alpha;

        while (timeRemaining > 0)
        {
            // The fraction is 1 minus remaining over total time. Example: duration 0.8 with 0.2
            // seconds left gives 0.75 of the way from the start colour to the target alpha.
            Color lerpedColor = UnityEngine.Color.Lerp(fromColor, toColor, 1 - (timeRemaining / totalTime));
            scrimImage.color = lerpedColor;

            yield return null;
            timeRemaining -= Time.deltaTime;
        }
    }

    IEnumerator DeactivateBloodAnim()
    {
        yield return new WaitForSeconds(10f);
        BloodAnimGO.SetActive(false);
    }

    /// <summary>
    /// Hides the scrim and restores the colour captured in Start, so a later judgement or game-over
    /// panel shows its normal scrim.
    /// </summary>
    void ResetScrim()
    {
        ScrimPanel.SetActive(false);
        Color oldColor = scrimDefaultColor;
        oldColor.a = scrimDefaultAlpha;
        scrimImage.color = oldColor;
    }

    #endregion

    #region Achievements

    /// <summary>
    /// Shows at most three queued achievements at a time. An open popup gets up to three more,
    /// added only when it showed fewer than three at the start; otherwise a new popup is created
    /// with up to three. Shadow achievements wait until the game is over.
    /// </summary>
    void ShowAchievements()
    {
        List<Achievements.Achievement> achievementsToDisplay = new List<Achievements.Achievement>();

        if (m_achievementsPopupInstance != null)
        {
            int achievementsLeftToShow = 0;
            int currentlyDisplayingCount = m_achievementsPopupInstance.achievementListController.Count;

            // Display achievements as they are activated if there is already an instance
            foreach (Achievements.Achievement achievement in m_achievementsToShow)
            {
                if (achievementsLeftToShow < 3 && currentlyDisplayingCount < 3 && ShouldShowAchievement(achievement))
                {
                    achievementsToDisplay.Add(achievement);
                    achievementsLeftToShow += 1;
                }
            }

            // Queued items are removed in a separate loop because removing from
            // m_achievementsToShow inside its own foreach would throw.
            foreach (Achievements.Achievement achievement in achievementsToDisplay)
            {
                m_achievementsToShow.Remove(achievement);
                m_achievementsPopupInstance.achievementListController.AddItem(achievement);
            }
        }
        else
        {
            int achievementsLeftToShow = 0;

            // Display earned achievements when possible
            foreach (Achievements.Achievement achievement in m_achievementsToShow)
            {
                if (achievementsLeftToShow < 3 && ShouldShowAchievement(achievement))
                {
                    achievementsToDisplay.Add(achievement);
                    achievementsLeftToShow += 1;
                }
            }

            foreach (Achievements.Achievement achievement in achievementsToDisplay)
            {
                m_achievementsToShow.Remove(achievement);
            }

            if (achievementsToDisplay.Count > 0)
            {
                if (SafeZone != null)
                {
                    m_achievementsPopupInstance = CreatePrefab<AchievementListPopupController>(AchievementsPopupPrefab, SafeZone);

                    if (m_achievementsPopupInstance != null)
                    {
                        m_achievementsPopupInstance.ShowPopup(achievementsToDisplay);
                    }
                    else
                    {
                        Debug.LogError("Unable to instantiate Achievements Popup.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shadow achievements are shown only in the EndGame phase; every other achievement can be
    /// shown at any time.
    /// </summary>
    bool ShouldShowAchievement(Achievements.Achievement achievement)
    {
        bool shouldShow = true;

        if (ActiveGameState.CurrentPhase != GameState.Phase.EndGame && achievement.isShadowAchievement)
        {
            shouldShow = false;
        }

        return shouldShow;
    }
    #endregion

    #region Utility Functions:

    /// <summary>
    /// Plays the click sound only when isActive is true.
    /// </summary>
    public void HandleClickPlayClickSound(bool isActive)
    {
        if (isActive)
        {
            PlaySound("Sound/Common/ClickSound");
        }
    }

    string GetPlayerNameMarkup(Player player)
    {
        return GetPlayerNameMarkup(player.Name);
    }

    /// <summary>
    /// Position indexes ActiveGameState.Players directly, so it must be a valid list index.
    /// </summary>
    string GetPlayerNameMarkup(int position)
    {
        return GetPlayerNameMarkup(ActiveGameState.Players[position]);
    }

    /// <summary>
    /// With reduceSpriteSize the position sprite tag is wrapped in TextMeshPro size and voffset
    /// tags (60 percent, raised 0.3em) before the coloured name.
    /// </summary>
    string GetPlayerNameMarkupWithPlayerPositionSpriteTagIfEnabled(int position, bool reduceSpriteSize = false)
    {
        if (reduceSpriteSize == true)
        {
            return string.Format("<size=60%><voffset=0.3em>{0}</voffset></size>", StringUtils.GetPlayerSpriteTagIfEnabled(position)) + GetPlayerNameMarkup(position);
        }

        return StringUtils.GetPlayerSpriteTagIfEnabled(position) + GetPlayerNameMarkup(position);
    }

    string GetPlayerNameWithPlayerPositionSpriteTagIfEnabled(int position, bool reduceSpriteSize = false)
    {
        if (reduceSpriteSize == true)
        {
            return string.Format("<size=60%><voffset=0.3em>{0}</voffset></size>", StringUtils.GetPlayerSpriteTagIfEnabled(position)) + GetPlayerName(position);
        }

        return StringUtils.GetPlayerSpriteTagIfEnabled(position) + GetPlayerName(position);
    }

    string GetPlayerName(int position)
    {
        return ActiveGameState.Players[position].Name;
    }

    /// <summary>
    /// Wraps the name in a colour tag made from PlayerNameColor as an RGB hex string, without
    /// alpha.
    /// </summary>
    string GetPlayerNameMarkup(string playerName)
    {
        return string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(PlayerNameColor), playerName);
    }

    string GetPlayerNameBold(int position)
    {
        return string.Format("<b>{0}</b>", GetPlayerName(position));
    }

    string GetPlayerNameBoldWithPlayerPositionSpriteTagIfEnabled(int position)
    {
        return StringUtils.GetPlayerSpriteTagIfEnabled(position) + GetPlayerNameBold(position);
    }

    /// <summary>
    /// When the countdown finishes, the network service is asked to check the socket connection.
    /// </summary>
    void HandleOnCountdownComplete()
    {
        GlobalServiceLocator.NetworkService.VerifySocketConnection();
    }
    #endregion
}
