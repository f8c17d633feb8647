/*
 * Runs the page where the player picks a game type and one of its game modes, then plays solo,
 * creates a party, opens the rules, or opens the store or premium popup. Showing the page
 * subscribes to user-service events and rebuilds it through InitializeGameModeSelectPage, which
 * refills GameTypeList and selects its first entry. Changes to the brand, to Coven ownership, to
 * server flag 0 or to the active game modes all rebuild the page in the same way. The chosen type
 * and mode live in m_selectedType and m_selectedMode; each change runs SetButtons and the
 * description updaters, which read those fields and, for ranked modes, the user's ranked info.
 * Update spins the brand-switch arrows and counts down the first-win-of-the-day timer on every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This class manages the game mode selection page. It displays the basic
/// information a player would need to know about the selected game type and
/// game mode, allows the player to switch between brands such as Classic and
/// Coven, and allows a user to upgrade to premium status.
///
/// It also acts to switch between Classic and Coven mode to display both card decks.
/// </summary>
public class GameModeSelectViewController : HomeViewController
{
    public GameTypeListController GameTypeList;
    public Image BackgroundImage;
    public Image BackgroundWinOfTheDayPanel;
    public Image BackgroundSwitchModesPanel;
    public Sprite BackgroundImageClassic;
    public Sprite BackgroundImageCoven;
    public TMP_ColorGradient ClassicFontGradient;
    public TMP_ColorGradient CovenFontGradient;

    [Header("Buttons")]
    public Button ButtonCreateParty;

    public Button ButtonPlaySolo;

    public Button ButtonRules;

    public Button ButtonShowMoreInfo;

    [Header("Labels")]
    public TextMeshProUGUI ButtonCreatePartyLabel;

    public TextMeshProUGUI ButtonPlaySoloLabel;

    public TextMeshProUGUI ButtonShowMoreInfoLabel;

    public TextMeshProUGUI LabelPageTitle;

    public TextMeshProUGUI LabelFirstWinOfTheDay;

    public TextMeshProUGUI LabelGameTypeDescTitle;

    public TextMeshProUGUI LabelGameModeDescTitle;

    public TextMeshProUGUI LabelGameModeSummary;

    public TextMeshProUGUI LabelMessage1;

    public TextMeshProUGUI LabelMessage2;

    public TextMeshProUGUI LabelSwitchModes;

    public TextMeshProUGUI LabelFreeTickets;

    [Header("Other")]
    public GameObject PanelMessage1;

    public GameObject PanelMessage2;

    public RectTransform SpinningImageRect;
    public TintController Tinter;
    public Animator FireScreenWipe;

    /// <summary>
    /// Only a non-empty type selection replaces this, so it keeps the last chosen type when the
    /// list selection becomes empty.
    /// </summary>
    private GameType m_selectedType = null;
    private GameMode m_selectedMode = null;

    /// <summary>
    /// Cached Coven ownership, so that HandleOnAccountFlagChanged rebuilds the page only when
    /// ownership actually flips. SetButtons refreshes it before ShouldShowMoreInfo reads it.
    /// </summary>
    private bool m_ownsCoven = false;

    /// <summary>
    /// End time, in Time.time seconds, of the current 3-second arrow-spin cycle.
    /// </summary>
    private float m_tCycle = 0.0f;

    /// <summary>
    /// Seeded from the user service when the page is shown, then reduced by the frame time on every
    /// Update. It may go below zero.
    /// </summary>
    private float m_secondsUntilBonusAvailable = 0.0f;

    private string m_firstWinAvailableText;
    private string m_firstWinAvailableInXText;

    /// <summary>
    /// Both colours are set in Start at 40% alpha. Yellow marks the chosen game-mode button and
    /// white marks the rest.
    /// </summary>
    private Color transparentWhite;
    private Color transparentYellow;

    private IEnumerator Start()
    {
        // Waits until the global services are ready before it preloads sounds or reads localized
        // strings.
        yield return new WaitForServiceInitialization();

        // preload sounds to avoid delay.
        PreloadSounds(new string[] {
            "Sound/Common/ClickSound",
            "Sound/Common/FireSwitch"
        });

        // Both strings are cached once here. UpdateDailyFirstWinBonusTime uses them on every
        // frame, so it does not look them up again.
        m_firstWinAvailableText   = l10n("GUI_FIRST_WIN_BONUS_AVAILABLE");
        m_firstWinAvailableInXText = l10n("GUI_FIRST_WIN_BONUS_AVAILABLE_IN");
        this.transparentWhite = new Color(1f, 1f, 1f, 0.4f);
        this.transparentYellow = new Color(1f, 1f, 0f, 0.4f);
    }

    /// <summary>
    /// Called once per frame.
    /// </summary>
    private void Update()
    {
        SpinButtonArrows();
        // The countdown runs locally between shows. Each SetActive(true) resets it from the server
        // value.
        m_secondsUntilBonusAvailable -= Time.deltaTime;
        UpdateDailyFirstWinBonusTime();
    }
     
    public GameType SelectedType
    {
        get { return m_selectedType; }
    }

    public GameMode SelectedMode
    {
        get { return m_selectedMode; }
    }

    /// <summary>
    /// Sets the visible state of the 'parent' game object.
    /// When shown, the page is initialized and listens for user changes.
    /// </summary>
    /// <param name="show"> if, true displays the page</param>
    public override void SetActive(bool show)
    {
        // Stop all tinting animations before we hide the page.
        if (!show)
        {
            Tinter.ResetTempTintColors();
        }

        base.SetActive(show);

        if (show == true)
        {
            // C# events keep duplicate handlers, so old subscriptions are removed first. Showing
            // the page twice must still leave exactly one handler per event.
            RemoveListeners();
            InitializeGameModeSelectPage();

            GlobalServiceLocator.UserService.OnBrandChanged         += HandleOnBrandChanged;
            GlobalServiceLocator.UserService.OnAccountFlagsChanged  += HandleOnAccountFlagChanged;
            GlobalServiceLocator.UserService.OnServerFlagChanged    += HandleOnServerFlagChanged;
            GlobalServiceLocator.UserService.OnActiveGameModesChanged += HandleOnActiveGameModesChanged;

            // Starts the local countdown. The label is refreshed right away so it does not wait
            // for the next Update.
            m_secondsUntilBonusAvailable = GlobalServiceLocator.UserService.DailyBonusWinTimeRemaining;
            UpdateDailyFirstWinBonusTime();
        }
        else
        {
            RemoveListeners();
        }
    }

    private void OnDestroy()
    {
        // Removing a handler that is not subscribed does nothing. This call therefore works
        // whether or not the page was ever shown.
        RemoveListeners();
    }

    /// <summary>
    /// Removes listeners from the controller
    /// </summary>
    private void RemoveListeners()
    {
        GlobalServiceLocator.UserService.OnBrandChanged        -= HandleOnBrandChanged;
        GlobalServiceLocator.UserService.OnAccountFlagsChanged -= HandleOnAccountFlagChanged;
        GlobalServiceLocator.UserService.OnServerFlagChanged   -= HandleOnServerFlagChanged;
        GlobalServiceLocator.UserService.OnActiveGameModesChanged -= HandleOnActiveGameModesChanged;
    }
  
    /// <summary>
    /// Initializes the Game Mode Select Page.
    /// </summary>
    private void InitializeGameModeSelectPage()
    {
        // The selection handler is detached while InitializeUI rebuilds the list and reattached
        // afterwards, so exactly one subscription remains. Any selection event that SelectItem(0)
        // raises then reaches OnGameTypeSelected.
        GameTypeList.OnSelectionChanged -= OnGameTypeSelected;
        m_ownsCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;
        InitializeUI();
        GameTypeList.OnSelectionChanged += OnGameTypeSelected;
        GameTypeList.SelectItem(0);
    }

    /// <summary>
    /// Builds the game type list and displays them in the GUI.
    /// </summary>
    private void InitializeGameTypesList()
    {
        // The rebuild starts from an empty list, so each rebuild produces one item per game type
        // in the current rules.
        GameTypeList.Clear();

        GameRules rules = GlobalServiceLocator.GameRulesService.GetGameRules();
        foreach(GameType gameType in rules.GameTypes)
        {
            Debug.LogFormat("Adding game type {0} to list.", gameType.Name);
            GameTypeListItem listItem = (GameTypeListItem)GameTypeList.AddItem(gameType);
            // Each item is given the current brand, which its ShowChildren uses to decide which
            // game modes to list.
            listItem.Brand = GlobalServiceLocator.UserService.CurrentBrand;
            // Mode activation on any row is routed back to OnGameModeSelected on this page.
            listItem.OnGameModeSelected += OnGameModeSelected;
        }
    }

    private void HandleOnBrandChanged(PermissionLevel obj)
    {
        InitializeGameModeSelectPage();
    }

    private void HandleOnAccountFlagChanged(UserAccountFlags flags)
    {
        if (flags == null)
            return;

        // A null flag set is ignored. Other flag changes rebuild the page only when Coven
        // ownership differs from the cached value.
        if (flags.OwnsCoven != m_ownsCoven)
        {
            InitializeGameModeSelectPage();
        }
    }

    private void HandleOnServerFlagChanged(int index, bool flag)
    {
        // Only server flag 0 is watched, and only its change to true triggers a rebuild.
        // ShouldShowMoreInfo checks the same flag.
        if (index == 0)
        {
            if (flag == true)
            {
                InitializeGameModeSelectPage();
            }
        }
    }

    private void HandleOnActiveGameModesChanged()
    {
        InitializeGameModeSelectPage();
    }

    /// <summary>
    /// Event handler for when a user clicks on a Game Type.
    /// </summary>
    public void OnGameTypeSelected()
    {
        var selection = GameTypeList.GetSelectionData();

        // On an empty selection, the mode is cleared and the buttons are disabled. The previously
        // chosen type, if any, is described again.
        if (selection.Count == 0)
        {
            m_selectedMode = null;
            SetButtons();
            UpdateDescriptionsByType();
        }

        // Only the first selected type is used: the loop breaks after one pass. Picking a type
        // always clears the mode, so the player must pick a mode again.
        foreach (GameType type in GameTypeList.GetSelectionData())
        {
            m_selectedType = type;
            m_selectedMode = null;
            SetButtons();
            UpdateDescriptionsByType();
            break;
        }
    }

    public void OnGameModeSelected(GameMode data)
    {
        if (data == null)
        {
            return;
        }
        // The mode must be stored before SetButtons runs, because IsRankedMode and the ranked-info
        // lookup both read m_selectedMode.
        m_selectedMode = data;
        SetButtons();
        UpdateDescriptionsByMode();
        SetGameModeButtonSelectionColors(data);
    }


    private void SetGameModeButtonSelectionColors(GameMode data) {
        // This searches every GameModeListItem currently under the list. Mode rows exist only
        // under the selected type, because collapsed types destroy their rows. Rows are matched by
        // Id.
        GameModeListItem[] gameModeItems = GameTypeList.GetComponentsInChildren<GameModeListItem>();

        foreach (GameModeListItem item in gameModeItems) {
            if (item.Data.Id == data.Id) {
                if (item.button != null) {
                    item.button.image.color = transparentYellow;
                }
            } else {
                if (item.button != null) {
                    item.button.image.color = transparentWhite;
                }
            }
        }

    }

    /// <summary>
    /// This function toggles the brand between Classic and Coven.
    ///
    /// If we're running on Steam, Classic is the only one available and we need
    /// to have logged in to 'unlock' the Coven un order to use it.
    /// </summary>
    public void HandleClickToggleBrand()
    {
        PlaySound("Sound/Common/ClickSound");

        // On Steam, a Classic user whose link status is MustLink gets the link popup instead of a
        // brand switch.
        if (ApplicationController.ApplicationContext.IsSteamPlatform() &&
            GlobalServiceLocator.UserService.CurrentBrand == PermissionLevel.Classic &&
            GlobalServiceLocator.SteamService.CurrentSteamLinkStatus == ISteamService.SteamLinkStatus.MustLink)
        {
            GlobalServiceLocator.SteamService.ShowSteamLinkPopup(true);
            return;
        }

        // The wipe animation starts at once. The brand itself changes later, in DoBrandSwitch.
        FireScreenWipe.gameObject.SetActive(true);
        FireScreenWipe.SetTrigger("Play");

        PlaySound("Sound/Common/FireSwitch");
        StartCoroutine(DoBrandSwitch());
    }

    private IEnumerator DoBrandSwitch()
    {
        // The brand is changed 0.4 s into the wipe and the wipe is hidden 0.6 s later, so the
        // whole switch takes 1.0 s. If the user service raises OnBrandChanged,
        // HandleOnBrandChanged rebuilds the page while the wipe covers it.
        yield return new WaitForSeconds(0.4f);

        switch (GlobalServiceLocator.UserService.CurrentBrand)
        {
            case PermissionLevel.Classic:
                GlobalServiceLocator.UserService.CurrentBrand = PermissionLevel.Coven;
                break;
            case PermissionLevel.Coven:
                GlobalServiceLocator.UserService.CurrentBrand = PermissionLevel.Classic;
                break;
            // Any brand other than Classic or Coven is left unchanged and only logged.
            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}",
                                        GlobalServiceLocator.UserService.CurrentBrand);
                break;
        }

        // wait a bit longer so animation can end.
        yield return new WaitForSeconds(0.6f);
        FireScreenWipe.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the Steam store page on Steam, otherwise the premium popup.
    /// </summary>
    public void HandleClickMoreInfo()
    {
        PlaySound("Sound/Common/ClickSound");

        // Steam
        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            // Opening the store page needs all three checks to pass. Otherwise only a warning is
            // logged and nothing opens.
            if (GlobalServiceLocator.IsReady &&
                GlobalServiceLocator.SteamService.IsSupported &&
                GlobalServiceLocator.SteamService.IsInitialized)
            {
                GlobalServiceLocator.SteamService.ShowSteamDLCStoreAppPage();
            }
            else
            {
                Debug.LogWarning("SteamService is not available.");
            }
        }
        else
        {
            GlobalServiceLocator.ShopService.ShowPremiumPopup();
        }
    }

    /// <summary>
    /// Event handler for the play button.
    ///
    /// This joins a game with the selected game mode.
    /// </summary>
    public void HandleClickPlay()
    {
        PlaySound("Sound/Common/ClickSound");
        Debug.Log("User clicked Play Solo!");
         
        // reset network to find.
        GlobalServiceLocator.NetworkService.VerifySocketConnection();

        if (m_selectedMode != null)
        {
            // The chosen mode is handed to the friend service before joining, and the lobby join
            // uses the mode's Id.
            GlobalServiceLocator.FriendService.GameMode = m_selectedMode;
            GlobalServiceLocator.LobbyService.JoinGame(m_selectedMode.Id);
        }
        else
        {
            // With no mode chosen, an error dialog is shown instead; it closes when its OK button
            // is pressed.
            ShowDialog(l10n("GUI_INVALID_SELECTION_SHORT"),
                       l10n("GUI_SELECT_GAME_MODE"),
                       DialogDetails.IconType.ERROR,
                       DialogDetails.Preset.OK).AutoClose();
        }
    }

    /// <summary>
    /// Configures the state of the various buttons.
    ///
    /// Buttons may be hidden, disabled, or enabled based on the user's
    /// brand setting and whether or not they've selected a GameType>GameMode
    /// </summary>
    private void SetButtons()
    {
        var brand = GlobalServiceLocator.UserService.CurrentBrand;

        // This refreshes the cached ownership before the Coven branch calls ShouldShowMoreInfo.
        m_ownsCoven = GlobalServiceLocator.UserService.AccountFlags.OwnsCoven;

        bool rankedHasGames = false;
        // For a ranked mode, the mode's entry in RankedInfoMap decides qualification from the
        // user's total games played. If the entry is null, rankedHasGames stays false.
        if (IsRankedMode())
        {
            var info = GlobalServiceLocator.UserService.RankedInfoMap[m_selectedMode.Id];
            if (info != null)
            {
                int gp = GlobalServiceLocator.UserService.Statistics.GamesPlayed;
                rankedHasGames = info.IsRankedPlayQualified((uint)gp);
            }
        }

        switch (GlobalServiceLocator.UserService.CurrentBrand)
        {
            case PermissionLevel.Classic:
                {
                    ButtonPlaySolo.gameObject.SetActive(true);
                    // Classic hides Create Party for ranked modes and never shows the more-info
                    // button.
                    ButtonCreateParty.gameObject.SetActive(IsRankedMode() ? false : true);
                    ButtonRules.gameObject.SetActive(true);
                    ButtonShowMoreInfo.gameObject.SetActive(false);

                    bool enablePlaySoloButton = false;
                    if (IsRankedMode())
                    {
                        // For a ranked mode, Play needs both a chosen mode and ranked
                        // qualification. Otherwise a chosen mode is enough.
                        enablePlaySoloButton = rankedHasGames && m_selectedMode != null;
                    }
                    else
                    {
                        enablePlaySoloButton = m_selectedMode != null;
                    }

                    EnableButton(ButtonPlaySolo, ButtonPlaySoloLabel, enablePlaySoloButton);
                    EnableButton(ButtonCreateParty, ButtonCreatePartyLabel, IsRankedMode() ? false : m_selectedMode != null);
                    ButtonRules.interactable = true;

                    Tinter.UpdateTintColors(PermissionLevel.Unspecified);
                    break;
                }

            case PermissionLevel.Coven:
                {
                    // Determine which button set to show
                    bool showMoreInfo = ShouldShowMoreInfo();
                    // When ShouldShowMoreInfo is true (Coven brand, Coven not owned, server flag 0
                    // unset, no type-2 ticket), the Play, Party and Rules buttons are replaced by
                    // the single more-info button.
                    ButtonPlaySolo.gameObject.SetActive(!showMoreInfo);
                    ButtonCreateParty.gameObject.SetActive(!showMoreInfo && !IsRankedMode());
                    ButtonRules.gameObject.SetActive(!showMoreInfo);
                    ButtonShowMoreInfo.gameObject.SetActive(showMoreInfo);

                    bool enablePlaySoloButton = false;
                    if (IsRankedMode())
                    {
                        // Play is also disabled whenever the more-info button is shown, even if
                        // the button stays hidden.
                        enablePlaySoloButton = rankedHasGames && !showMoreInfo && m_selectedMode != null;
                    }
                    else 
                    {
                        enablePlaySoloButton = m_selectedMode != null && !showMoreInfo;
                    }

                    // Enable OR disable play and create 
                    EnableButton(ButtonPlaySolo, ButtonPlaySoloLabel, enablePlaySoloButton);

                    EnableButton(ButtonCreateParty, ButtonCreatePartyLabel, IsRankedMode() ? false : m_selectedMode != null && !showMoreInfo);
                    Tinter.UpdateTintColors(PermissionLevel.Unspecified);
                    break;
                }
            // For an unknown brand, the buttons keep their previous state.
            default:
                {
                    Debug.LogWarningFormat("Unknown brand {0} in SetButtons()", brand);
                    break;
                }
        }
    }

    /// <summary>
    /// Safe method to set the enabled state of a button
    ///
    /// This method will automatically sets the appropriate text color of the label.
    /// </summary>
    /// <param name="button"></param>
    /// <param name="text"></param>
    /// <param name="enable"></param>
    private void EnableButton(Button button, TextMeshProUGUI text, bool enable)
    {
        // Disabled buttons get a grey label and enabled buttons a white one, so the label always
        // matches the button's state.
        button.interactable = enable;
        text.color = enable ? Color.white : Color.grey;
    }

    /// <summary>
    /// Spins the two arrow images around that attach to the 'switch brands' button.
    /// </summary>
    private void SpinButtonArrows()
    {
        // It's a bit sketchy to add 3 seconds when getting the time, but
        // it's only used for spinning the button arrows. If it's not correct,
        // they just spin twice or never.
        float timer = Time.time;

        // Once Time.time passes the end of the cycle, a new 3-second cycle starts.
        if (timer > m_tCycle)
        {
            m_tCycle = timer + 3.0f;
        }

        // The arrows turn only during the last second of each cycle. At -360 degrees per second of
        // frame time, that is about one full turn every 3 seconds.
        if ((m_tCycle - timer) <= 1.0f)
        {
            float angle = -360.0f * Time.deltaTime;
            SpinningImageRect.Rotate(0.0f, 0.0f, angle);
        }
    }
    #region Control Configuration

    /// <summary>
    /// This method configures the display based on the brand setting.
    ///
    /// This method also calls routines to load the list of game types.
    /// </summary>
    private void InitializeUI()
    {
        // The list is rebuilt first. The brand-specific title, background and labels are then
        // applied to match it.
        InitializeGameTypesList();

        // Set UI Components based upon brand.
        switch (GlobalServiceLocator.UserService.CurrentBrand)
        {
            case PermissionLevel.Classic:
                LabelPageTitle.SetText(l10n("GUI_LIST_CLASSIC_HEADER"));
                LabelPageTitle.colorGradientPreset = ClassicFontGradient;
                BackgroundImage.sprite = BackgroundImageClassic;
                break;
            case PermissionLevel.Coven:
                LabelPageTitle.SetText(l10n("GUI_LIST_COVEN_HEADER"));
                LabelPageTitle.colorGradientPreset = CovenFontGradient;
                BackgroundImage.sprite = BackgroundImageCoven;
                break;
            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", 
                                        GlobalServiceLocator.UserService.CurrentBrand);
                break;
        }

        // This describes the type that was chosen before the rebuild, if there was one.
        // SelectItem(0) may replace it afterwards.
        UpdateDescriptionsByType();
        UpdateSwitchModesText();
        UpdateButtonLabels();
        UpdateFreeTicketsLabel();

        LabelGameTypeDescTitle.color = Tinter.GetBrandTextColor();
    }

    private void UpdateDescriptionsByType()
    {
        // With no type chosen, the description labels are left as they are.
        if (m_selectedType != null)
        {
            LabelGameTypeDescTitle.SetText(m_selectedType.Name);
            // A newly shown type has no mode yet, so the mode title shows the localized "none"
            // text and the ranked panels are hidden.
            LabelGameModeDescTitle.SetText(l10n("GUI_MODE_NONE"));
            LabelGameModeSummary.SetText(m_selectedType.Summary);

            ClearAndHideExtraMessages();
        }
    }

    void UpdateDescriptionsByMode()
    {
        if (m_selectedMode != null)
        {
            string labelText = m_selectedMode.Label;
            LabelGameModeDescTitle.SetText(labelText);
            LabelGameModeSummary.SetText(m_selectedMode.Summary);

            // UpdateButtonLabels switches the Play label to the join-queue text for ranked modes.
            // It runs before the offseason suffix is added below, so it does not overwrite that
            // suffix.
            UpdateButtonLabels();

            if (IsRankedMode())
            {
                // If the mode has no ranked info entry, the message panels and title are left
                // unchanged.
                var info = GlobalServiceLocator.UserService.RankedInfoMap[m_selectedMode.Id];
                if (info != null)
                {
                    int      gp = GlobalServiceLocator.UserService.Statistics.GamesPlayed;
                    int      pg = info.PlacementGamesRequired;
                    int      pr = info.PracticeGamesPlayed;
                    int season = info.RankedGamesSeasonPlayed();
                    // Qualified players see either placement progress or season ratings. Players
                    // who are not qualified see their progress toward the games they need.
                    if (info.IsRankedPlayQualified((uint)gp))
                    {
                        if (info.InPlacementMatches())
                        {
                            // %x% is replaced by the count from RankedGamesSeasonPlayed and %y% by
                            // PlacementGamesRequired, which is wrapped in a colour tag.
                            var placementText = l10n("GUI_GAME_MODE_PLACEMENT_GAMES_PLAYED")
                                .Replace("%x%", season.ToString())
                                .Replace("%y%", string.Format("<color=#FFF200>{0}</color>", pg));
                            LabelMessage1.SetText(string.Empty);
                            LabelMessage2.SetText(placementText);
                        } 
                        else
                        {
                            var seasonText = l10n("GUI_SEASON_RATING") 
                                + string.Format(": {0}", info.SeasonRating);
                            var highText = l10n("GUI_SEASON_HIGH_X")
                                .Replace("%x%", info.SeasonHighRating.ToString());
                            LabelMessage1.SetText(seasonText);
                            LabelMessage2.SetText(highText);
                        }
                    }
                    else
                    {
                        // The counts are capped at the fixed totals shown. For example, 73 games
                        // played and 4 practice games display as 50/50 and 4/10.
                        int gp_c = Math.Min(50, gp);
                        int pr_c = Math.Min(10, pr);
                        var total = "50";
                        var gamesPlayedText = l10n("GUI_RANKED_GAMES_PLAYED")
                           .Replace("%xOfy%", string.Format("{0}<color=#FFFF00>/{1}</color>", gp_c, total));
                        total = "10";
                        var prGamesPlayedText = l10n("GUI_RANKED_PRACTICE_GAMES_PLAYED")
                            .Replace("%xOfy%", string.Format("{0}<color=#FFFF00>/{1}</color>", pr_c, total));
                        LabelMessage1.SetText(gamesPlayedText);
                        LabelMessage2.SetText(prGamesPlayedText);
                    }

                    // Both panels are shown for every ranked mode that has info, whichever text
                    // was chosen above.
                    PanelMessage1.SetActive(true);
                    PanelMessage2.SetActive(true);

                    // During the offseason, a red localized suffix is appended to the mode title
                    // in parentheses.
                    if (info.IsOffseason)
                    {
                        LabelGameModeDescTitle.SetText(string.Format("{0} <color=red>({1})</color>", 
                                                       labelText, l10n("GUI_OFFSEASON")));
                    }
                }
            }
            else
            {
                // Non-ranked modes clear and hide both message panels.
                ClearAndHideExtraMessages();
            }
        }
    }

    /// <summary>
    /// Localizes the 'switch brands' text.
    /// </summary>
    private void UpdateSwitchModesText()
    {
        switch (GlobalServiceLocator.UserService.CurrentBrand)
        {
            case PermissionLevel.Classic:
                // The label always offers the brand the player is not currently on.
                LabelSwitchModes.SetText(l10n("GUI_SWITCH_TO_COVEN")); 
                break;
            case PermissionLevel.Coven:
                LabelSwitchModes.SetText(l10n("GUI_SWITCH_TO_CLASSIC"));
                break;
            case PermissionLevel.Unspecified:
            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", 
                                       GlobalServiceLocator.UserService.CurrentBrand);
                break;
        }
    }

    private void UpdateButtonLabels()
    {
        if (m_selectedMode != null)
        {
            string labelText = m_selectedMode.Label;
            LabelGameModeDescTitle.SetText(labelText);
            LabelGameModeSummary.SetText(m_selectedMode.Summary);

            // A chosen ranked mode gets the join-queue label. Every other case, including no
            // chosen mode, falls through to the play-solo label.
            if (IsRankedMode()) {
                ButtonPlaySoloLabel.text = l10n("GUI_JOIN_QUEUE");
                return;
            }
        }

        ButtonPlaySoloLabel.text = l10n("GUI_PLAY_SOLO");
    }

    /// <summary>
    /// Updates the text for free tickets
    /// </summary>
    private void UpdateFreeTicketsLabel()
    {
        var brand = GlobalServiceLocator.UserService.CurrentBrand;
        switch (brand)
        {
            case PermissionLevel.Classic:
                {
                    // Classic premium users never see the ticket label. Other Classic users see it
                    // only when they own type-1 tickets.
                    if (GlobalServiceLocator.UserService.IsPremiumUser())
                    {
                        LabelFreeTickets.gameObject.SetActive(false);
                    }
                    else
                    {
                        int cnt = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Ticket, 1);
                        if (cnt > 0)
                        {
                            LabelFreeTickets.SetText(l10n("GUI_GAME_FREE_TICKETS_1_X")
                                                     .Replace("%x%", cnt.ToString()));
                        }

                        // The text is set only when the count is positive, so a count of 0 simply
                        // hides the label. For example, a count of 3 replaces %x% with "3".
                        LabelFreeTickets.gameObject.SetActive(cnt > 0);
                    }

                    break;
                }
            case PermissionLevel.Coven:
                {
                    // Coven owners never see the ticket label. Other users see it only when they
                    // own type-2 tickets.
                    if (m_ownsCoven)
                    {
                        LabelFreeTickets.gameObject.SetActive(false);
                    }
                    else
                    {
                        int cnt = GlobalServiceLocator.UserService.Inventory.GetOwnedCountOfItem(UserItemType.Ticket, 2);
                        if (cnt > 0)
                        {
                            LabelFreeTickets.SetText(l10n("GUI_GAME_FREE_TICKETS_2_X")
                                                     .Replace("%x%", cnt.ToString()));
                        }

                        LabelFreeTickets.gameObject.SetActive(cnt > 0);
                    }
                    break;
                }
            default:
                Debug.LogWarningFormat("Current PermissionLevel (Brand) is invalid: {0}", 
                                       GlobalServiceLocator.UserService.CurrentBrand);
                LabelFreeTickets.gameObject.SetActive(false);
                break;
        }
    }

    private bool IsRankedMode()
    {
        bool hasModeData = m_selectedMode != null;
        bool containsRanked = false;
        // A null mode or null Flags counts as not ranked. Only a mode whose Flags contain
        // "RankedPlay" counts as ranked.
        if (hasModeData && m_selectedMode.Flags != null)
        {
            containsRanked = m_selectedMode.Flags.Contains("RankedPlay");
        }
        return containsRanked;
    }

    private void ClearAndHideExtraMessages()
    {
        LabelMessage1.SetText(string.Empty);
        LabelMessage2.SetText(string.Empty);

        PanelMessage1.SetActive(false);
        PanelMessage2.SetActive(false);
    }

    void UpdateDailyFirstWinBonusTime()
    {
        string updatedText = string.Empty;

        // Convert.ToInt32 rounds to the nearest integer, so 0.4 s left becomes 0 and shows the
        // bonus as available. Negative values also show it as available.
        if (Convert.ToInt32(m_secondsUntilBonusAvailable) <= 0)
        {
            updatedText = m_firstWinAvailableText;
        }
        else
        {
            // For example, 3725.3 s is rounded to 3725 and formatted by TimeUtils, then appended
            // after the "available in" text.
            string timeLeftAsString = TimeUtils.ConvertToHMSWithZeros(Convert.ToInt32(m_secondsUntilBonusAvailable));
            updatedText = string.Format("{0}{1}", m_firstWinAvailableInXText, timeLeftAsString);
        }

        LabelFirstWinOfTheDay.SetText(updatedText);
    }

    private bool ShouldShowMoreInfo()
    {
        // More info is offered only on the Coven brand, and only when all three of the following
        // checks fail.
        if (GlobalServiceLocator.UserService.CurrentBrand != PermissionLevel.Coven)
            return false;

        if (m_ownsCoven)
            return false;

        // Server flag 0 suppresses the more-info button. Its change to true also triggers a page
        // rebuild.
        if (GlobalServiceLocator.UserService.ServerFlags.CheckFlag(0) == true)
            return false;

        // Owning a type-2 ticket is enough to play Coven without owning it.
        if (GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.Ticket, 2))
            return false;

        return true;
    }
    #endregion
}
