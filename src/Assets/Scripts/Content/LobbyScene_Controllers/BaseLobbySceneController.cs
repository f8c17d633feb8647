/*
 * Drives the lobby screen. Start waits for services, subscribes to server events and stores the
 * current lobby and game mode. It then replays the existing users and custom roles through AddUser
 * and HandleOnRoleAdded, so the first lists are built by the same code as live events. Later
 * events keep UserList and RoleList in step, re-run the role-list validator and swap the catalog
 * for a full-list panel. HandleClickStartGame validates locally and asks the server to start; the
 * countdown runs on the server's start event or an autostart, and the cancel event undoes it. Host
 * state is currentLobby_.IAmHost, set by the promotion handlers and read by UpdateHostControls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using TMPro;

public class BaseLobbySceneController : UIController
{
    /// <summary>
    /// Turned on by Start only after services are ready and every handler is attached.
    /// </summary>
    public GameObject AFKDetectorGO;
    /// <summary>
    /// Countdown display: scheduled to LobbyCountdownEndTime on autostart, or set from the game
    /// mode's lobby_start timing otherwise; zeroed and hidden again when a start is cancelled.
    /// </summary>
    public TextTimer Timer;
    /// <summary>
    /// Roles are removed by list index here and on the server, so item positions must stay aligned
    /// with the server's role order. In predefined lobbies, slot i belongs to user i.
    /// </summary>
    public RoleListController RoleList;
    public UserListController UserList;
    /// <summary>
    /// Filled from the game mode catalog in Start; clicking a role inside an entry sends an add
    /// request. Hidden whenever the role list holds MaximumPlayers or more roles.
    /// </summary>
    public CatalogListController CatalogList;
    public LobbyRoleDescriptionController LobbyRoleDescription;
    public ChatController ChatBox;
    public TextMeshProUGUI LobbyName;
    public GameObject InvalidRoleListMessageGO;
    public TextMeshProUGUI InvalidRoleListMessageLabel;
    /// <summary>
    /// Shown in place of CatalogList while the role list is full.
    /// </summary>
    public GameObject RoleListInfoPanel;
    public TextMeshProUGUI RoleListInfoPanelMessage;

    public TextMeshProUGUI RoleCountLabel;
    public TextMeshProUGUI PlayerCountLabel;
    /// <summary>
    /// Hidden in Start when the game mode has no catalog. UpdateHostControls only touches it when a
    /// catalog exists, so it then stays hidden.
    /// </summary>
    public Button HostControlsButton;
    public Button StartGameButton;
    public Button AddRoleButton;

    public TextMeshProUGUI StartGameButtonLabel;
    public TextMeshProUGUI AddRoleButtonLabel;

    [Header("Popups")]
    public CaptchaPopupController captchaPopupPrefab;

    public RectTransform LobbyPanel;

    public RectTransform SafeZone;

    public GameObject AddRoleButtonGO;

    /// <summary>
    /// Read from the current lobby in Start and shared by every handler below.
    /// </summary>
    private GameMode gameMode_;
    private Lobby currentLobby_;
    private LobbyUser Me;
    /// <summary>
    /// Built only when the game mode has RoleListRuleSets, otherwise null. The role handlers test
    /// RoleListRuleSets before calling Validate.
    /// </summary>
    private RoleListValidator roleListValidator_;

    /// <summary>
    /// Lazily created by HandleOnCaptchaQuestion; later questions re-show the same popup with
    /// repop.
    /// </summary>
    private CaptchaPopupController captchaPopupInstance_;

    IEnumerator Start()
    {
        // GlobalServiceLocator must not be touched before this wait completes.
        yield return new WaitForServiceInitialization();

        /*
         * Assign Event Handlers
         */

        // LobbyService callbacks
        GlobalServiceLocator.LobbyService.OnUserJoinedLobby += HandleServerOnUserJoinedLobby;
        GlobalServiceLocator.LobbyService.OnUserLeftLobby += HandleServerOnUserLeftLobby;
        GlobalServiceLocator.LobbyService.OnHostClickedPossibleRoles += HandleServerOnHostClickedPossibleRoles;
        GlobalServiceLocator.LobbyService.OnHostStartedGame += HandleServerOnHostStartedGame;
        GlobalServiceLocator.LobbyService.OnStartCancelled += HandleServerOnStartCancelled;
        GlobalServiceLocator.LobbyService.OnHostChanged += HandleServerOnHostChanged;
        GlobalServiceLocator.LobbyService.OnRoleAdded += HandleOnRoleAdded;
        GlobalServiceLocator.LobbyService.OnRoleRemoved += HandleOnRoleRemoved;
        GlobalServiceLocator.LobbyService.OnPromotedToHost += HandleOnPromotedToHost;

        GlobalServiceLocator.LobbyService.OnNoLongerHost += HandleOnNoLongerHost;

        // UserService callbacks
        GlobalServiceLocator.UserService.OnCaptchaQuestion += HandleOnCaptchaQuestion;

        // RoleListController callbacks
        RoleList.OnItemChosen += HandleOnRoleListItemIndexSelected;

        // Enabled only after all subscriptions above are in place.
        AFKDetectorGO.SetActive(true);

        /* ***
         * Set the current lobby
         * *** */

        currentLobby_ = GlobalServiceLocator.LobbyService.CurrentLobby;
        gameMode_ = GlobalServiceLocator.LobbyService.CurrentLobby.GameMode;
        if (gameMode_.RoleListRuleSets != null)
        {
            // Gets the rule sets, the localization service and the current game rules. Validate
            // fills BrokenRules, which the label and start checks read.
            roleListValidator_ = new RoleListValidator(
                currentLobby_.GameMode.RoleListRuleSets,
                GlobalServiceLocator.LocalizationService,
                GlobalServiceLocator.GameRulesService.GetGameRules());
        }

        // set lobby users
        for (int i = 0; i < currentLobby_.Users.Count; ++i)
        {
            // Index i also selects the role slot in predefined lobbies; for example, the third
            // user (i = 2) adds gameMode_.RoleList[2].
            AddUser(i, currentLobby_.Users[i]);
        }

        // set custom lobby roles around the selected user ID
        foreach (Role role in currentLobby_.CustomRoles)
        {
            // Going through the live handler also sets the validation message, the full-list panel
            // and the role count for the roles already chosen.
            HandleOnRoleAdded(role);
        }

        if (gameMode_ != null && gameMode_.Catalog != null && CatalogList != null)
        {
            // set up catalog entries
            foreach (Catalog.Entry entry in gameMode_.Catalog.Entries)
            {
                CatalogEntryListItem item = (CatalogEntryListItem)CatalogList.AddItem(entry);
                // The click only sends a request through HandleClickRoleSelected; the RoleList
                // entry is added later by HandleOnRoleAdded.
                item.OnRoleSelected += HandleClickRoleSelected;
            }
        }
        else
        {
            HostControlsButton.gameObject.SetActive(false);
            AddRoleButtonGO.SetActive(false);
        }

        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());

        Debug.Log("Clearing previously reported players list.");
        // Reports from a previous game must not carry into the next one.
        GlobalServiceLocator.GameService.ReportedPlayers.Clear();

        LobbyName.SetText(gameMode_.Label);

        ChatBox.OnChatInput += HandleOnChatInput;

        // Runs after the catalog branch, because it only sets host-control visibility when the
        // catalog exists.
        UpdateHostControls();
        // Shows a captcha question that was already active before this scene started.
        CheckForActiveCaptcha();
        PreloadSounds(new string[] { "Sound/Common/ClickSound", "Sound/Home/Tick", "Sound/Home/Tock" });

        StopMusic();

        PlayMusic("Sound/Home/LobbyMusic", loop: true, channel: global::AudioController.AudioChannel.Music);

        // Placed after the lobby music starts, since StartLobbyCountdown stops the music.
        AutoStartLobbyIfWeAreLastPlayer();

        PreloadSounds(new string[] { "Sound/Home/SelectionMusic" });
    }

    public void ShowHostControlsPanel()
    {
        // All three activity checks must pass, so a hidden or disabled button cannot be opened
        // from code either.
        if (currentLobby_.IAmHost && HostControlsButton.isActiveAndEnabled && HostControlsButton.gameObject.activeSelf && HostControlsButton.gameObject.activeInHierarchy)
        {
            HostControlsButton.onClick.Invoke();
        }
    }

    private void AutoStartLobbyIfWeAreLastPlayer()
    {
        // Compared with local System.DateTime.Now. An end time 5 seconds ahead schedules the timer
        // to that moment; a past end time starts nothing.
        if (GlobalServiceLocator.LobbyService.AutoStartLobby && GlobalServiceLocator.LobbyService.LobbyCountdownEndTime > System.DateTime.Now)
        {
            Debug.LogFormat("Starting lobby autocountdown: {0}", GlobalServiceLocator.LobbyService.LobbyCountdownEndTime);
            StartLobbyCountdown(autostart: true);
        }
        // Cleared on both outcomes, so one set flag triggers at most one countdown.
        GlobalServiceLocator.LobbyService.AutoStartLobby = false;
    }

    protected void CheckForActiveCaptcha()
    {
        // An empty active question means nothing is pending.
        if (GlobalServiceLocator.UserService.CaptchaActiveQuestion.Length > 0)
        {
            HandleOnCaptchaQuestion(GlobalServiceLocator.UserService.CaptchaActiveQuestion);
        }
    }

    protected void AddUser(int index, LobbyUser user)
    {
        // The count labels are refreshed from both lists after every add.
        UserList.AddItem(user);

        // Custom lobbies get their roles from OnRoleAdded instead; here the user's index must lie
        // within gameMode_.RoleList.
        if (gameMode_.LobbyType != LobbyType.Custom)
        {
            // automatically add roles in predefined gamemode lobbies
            var item = (RoleListItem)RoleList.AddItem(gameMode_.RoleList[index]);
            // The predefined role list is fixed, so its items get no remove button.
            item.SetRemoveButtonVisible(false);
            item.OnRoleButtonClicked += (Role selectedRole) =>
            {
                if (LobbyRoleDescription != null)
                {
                    LobbyRoleDescription.SetRole(selectedRole);
                }
            };
        }

        PlayerCountLabel.SetText(UserList.GetListData().Count.ToString());
        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());
    }

    public void HandlePlayClickSound()
    {
        PlaySound("Sound/Common/ClickSound");
    }

    public void HandleClickStartGame()
    {
        string error;
        // Nothing is sent to the server unless local validation passes; the error text goes to the
        // chat box instead.
        if (ValidateGameSetup(out error))
        {
            // Controls are locked while the start is pending. HandleServerOnStartCancelled turns
            // them back on for a custom-lobby host.
            SetStartGameButtonEnabled(false);
            SetAddRoleButtonEnabled(false);
            // This disables the Button component only; the GameObject stays visible.
            HostControlsButton.enabled = false;
            if (gameMode_.LobbyType == LobbyType.Custom && currentLobby_.IAmHost)
            {
                SetRemoveRoleButtonsEnabled(false);
            }

            GlobalServiceLocator.LobbyService.StartGame();
        }
        else
        {
            PlaySound("Sound/Common/Error");
            ChatBox.AddMessage(error, "error");
        }
    }

    public void HandleClickLeaveLobby()
    {
        Debug.Log("User clicked Leave Lobby button.");
        PlaySound("Sound/Common/ClickSound");
        // Leaving happens only inside the dialog callback, after the user confirms.
        ShowDialog(
            title: l10n("GUI_LEAVE_LOBBY_Q"),
            message: l10n("GUI_LEAVE_LOBBY_MSG"),
            icon: DialogDetails.IconType.QUESTION,
            preset: DialogDetails.Preset.YES_NO
        ).AutoClose().OnButtonActivated += (int button) =>
        {
            // Leave Game button
            if (button == 3)
            {
                // Both services are null-checked; the lobby is left before the party is reset.
                if (GlobalServiceLocator.LobbyService != null)
                {
                    GlobalServiceLocator.LobbyService.LeaveLobby();
                }

                if (GlobalServiceLocator.FriendService != null)
                {
                    GlobalServiceLocator.FriendService.ResetParty();
                }
            }
        };
    }

    static void SendLeaveLobbyMessage()
    {
        GlobalServiceLocator.LobbyService.LeaveLobby();
    }

    public void HandleClickRoleSelected(RoleConfig roleConfig)
    {
        // Sends only the role id; the list is updated when the server reports the addition.
        GlobalServiceLocator.LobbyService.AddRole(roleConfig.Role.Id);
    }

    public void HandleOnRoleListItemIndexSelected(int index, Role role)
    {
        // Only a custom-lobby host may remove roles; other clicks just refresh the count.
        if (gameMode_.LobbyType == LobbyType.Custom && currentLobby_.IAmHost)
        {
            GlobalServiceLocator.LobbyService.RemoveRole(index);
            // Removed locally right away at the same index sent to the server.
            RoleList.RemoveListItem(index);

            var roleListData = RoleList.GetListData();

            if (currentLobby_.GameMode.RoleListRuleSets != null)
            {
                bool isValid = roleListValidator_.Validate(roleListData);

                if (!isValid)
                {
                    SetInvalidRoleListReasonsLabel();
                }

                // Shown exactly when the new list fails validation; the label was filled just
                // above.
                InvalidRoleListMessageGO.SetActive(!isValid);
            }

            // With MaximumPlayers 15, 15 roles hide the catalog and show the panel; removing one
            // brings the catalog back. The panel text is whatever was last set.
            if (roleListData.Count >= currentLobby_.GameMode.MaximumPlayers)
            {
                CatalogList.gameObject.SetActive(false);
                RoleListInfoPanel.SetActive(true);
            }
            else
            {
                RoleListInfoPanel.SetActive(false);
                CatalogList.gameObject.SetActive(true);
            }
        }

        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());
    }

    private void SetInvalidRoleListReasonsLabel()
    {
        // Also acts as the clear path when the validator is missing or reported no broken rules.
        if (roleListValidator_ != null && roleListValidator_.BrokenRules != null && roleListValidator_.BrokenRules.Count > 0)
        {
            string reasons = string.Empty;

            // combine unique strings, avoid duplicated strings
            foreach (string item in roleListValidator_.BrokenRules)
            {
                // Reasons are trimmed, and blanks are skipped. A reason already contained as a
                // substring of the text built so far is also skipped, so "A", "A", "B" gives two
                // lines.
                if (!string.IsNullOrEmpty(item.Trim()) && !reasons.Contains(item.Trim()))
                {
                    // Each line after the first starts with a newline and carries TextMeshPro
                    // size, sprite and indent rich-text tags.
                    reasons += (reasons.Length > 0 ? "\n" : string.Empty) + "<size=150%><sprite=3><size=100%>" + "<indent=6em>" + item.Trim() + "</indent>";
                }
            }

            InvalidRoleListMessageGO.SetActive(true);
            InvalidRoleListMessageLabel.SetText(reasons);
        }
        else
        {
            InvalidRoleListMessageLabel.SetText(string.Empty);
            InvalidRoleListMessageGO.SetActive(false);
        }
    }

    public void HandleOnChatInput(string text)
    {
        // Whitespace-only input is dropped; other input is sent trimmed.
        if (!string.IsNullOrEmpty(text.Trim()))
        {
            GlobalServiceLocator.ChatService.SendMessage(text.Trim());
        }
    }

    /* ***
     * Network Event Handlers
     * *** */

    protected void HandleServerOnUserJoinedLobby(LobbyUser user, bool ShouldShowChat)
    {
        // The new user is taken as the last entry of currentLobby_.Users. With 5 users listed it
        // gets index 4, and so role slot 4 in a predefined lobby.
        AddUser(currentLobby_.Users.Count - 1, user);
    }

    protected void HandleServerOnUserLeftLobby(LobbyUser user)
    {
        // The user item is removed at the user's Position.
        UserList.RemoveListItem(user.Position);

        if (gameMode_.RoleList != null)
        {
            // Expects currentLobby_.Users to have shrunk already. The last role slot is removed:
            // going from 6 users to 5 removes role index 5.
            RoleList.RemoveListItem(currentLobby_.Users.Count);
        }

        PlayerCountLabel.SetText(UserList.GetListData().Count.ToString());
        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());
    }

    protected void HandleServerOnHostClickedPossibleRoles(int roleId)
    {
    }

    protected void HandleServerOnHostStartedGame()
    {
        // Cleared so a pending autostart cannot start a second countdown.
        GlobalServiceLocator.LobbyService.AutoStartLobby = false;
        StartLobbyCountdown(autostart: false);
    }

    private void StartLobbyCountdown(bool autostart = false)
    {
        StopMusic();

        Debug.LogFormat("Starting lobby countdown. Autostart: {0}", autostart);
        if (autostart == true)
        {
            // An autostart follows the server's absolute end time.
            Timer.ScheduleAt(GlobalServiceLocator.LobbyService.LobbyCountdownEndTime);
        }
        else
        {
            // A lobby_start of 10 gives 9 seconds.
            Timer.Seconds = this.gameMode_.TimingProfile["lobby_start"] - 1;
        }
        Timer.gameObject.SetActive(true);
        LobbyName.gameObject.SetActive(false);
        // Started by name so HandleServerOnStartCancelled can stop it by the same name.
        StartCoroutine("PlayTickTock");
    }

    protected void HandleServerOnStartCancelled()
    {
        // Only a custom-lobby host gets the start, host, add and remove controls back.
        bool buttonsAreActive = currentLobby_.GameMode.LobbyType == LobbyType.Custom && currentLobby_.IAmHost;
        Timer.Seconds = 0;
        Timer.gameObject.SetActive(false);
        LobbyName.gameObject.SetActive(true);

        SetStartGameButtonEnabled(buttonsAreActive);
        HostControlsButton.enabled = buttonsAreActive;
        SetRemoveRoleButtonsEnabled(buttonsAreActive);
        AddRoleButtonGO.SetActive(buttonsAreActive);
        if (buttonsAreActive)
        {
            // The add button is only re-enabled for the host; for others its GameObject was just
            // hidden.
            SetAddRoleButtonEnabled(buttonsAreActive);
        }

        StopCoroutine("PlayTickTock");
        StopMusic();
        PlayMusic("Sound/Home/LobbyMusic", loop: true, channel: global::AudioController.AudioChannel.Music);
    }

    protected void HandleOnNoLongerHost()
    {
        // Set locally before refreshing, because UpdateHostControls reads IAmHost.
        currentLobby_.IAmHost = false;
        UpdateHostControls();
    }

    protected void HandleServerOnHostChanged(LobbyUser newHost)
    {
        // Only refreshes controls; IAmHost itself changes through the promotion and demotion
        // events.
        UpdateHostControls();
    }

    protected void HandleOnRoleAdded(Role role)
    {
        var item = (RoleListItem)RoleList.AddItem(role);
        // Remove buttons appear only for a custom-lobby host.
        item.SetRemoveButtonVisible(gameMode_.LobbyType == LobbyType.Custom && currentLobby_.IAmHost);
        item.OnRoleButtonClicked += (Role selectedRole) =>
        {
            if (LobbyRoleDescription != null)
            {
                LobbyRoleDescription.SetRole(selectedRole);
            }
        };

        var roleListData = RoleList.GetListData();

        if (currentLobby_.GameMode.RoleListRuleSets != null)
        {
            bool isValid = roleListValidator_.Validate(roleListData);

            if (!isValid)
            {
                SetInvalidRoleListReasonsLabel();
            }

            InvalidRoleListMessageGO.SetActive(!isValid);
        }

        // Same full-list rule as removal, but here the panel text is set to the localized
        // full-list message.
        if (roleListData.Count >= currentLobby_.GameMode.MaximumPlayers)
        {
            RoleListInfoPanel.SetActive(true);
            RoleListInfoPanelMessage.SetText(l10n("GUI_CUSTOM_LOBBY_ROLE_LIST_FULL"));
            CatalogList.gameObject.SetActive(false);
        }
        else
        {
            RoleListInfoPanel.SetActive(false);
            CatalogList.gameObject.SetActive(true);
        }

        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());

        if (LobbyRoleDescription != null)
        {
            // The description panel switches to the role that was just added.
            LobbyRoleDescription.SetRole(role);
        }
    }

    protected void HandleOnRoleRemoved(int index)
    {
        RoleList.RemoveListItem(index);

        var roleListData = RoleList.GetListData();

        if (currentLobby_.GameMode.RoleListRuleSets != null)
        {
            bool isValid = roleListValidator_.Validate(roleListData);

            // Called on both outcomes, so the label is rebuilt or cleared from whatever
            // BrokenRules holds. The next line then sets visibility from isValid.
            SetInvalidRoleListReasonsLabel();

            InvalidRoleListMessageGO.SetActive(!isValid);
        }

        RoleCountLabel.SetText(RoleList.GetListData().Count.ToString());
    }

    protected void HandleOnPromotedToHost()
    {
        currentLobby_.IAmHost = true;
        UpdateHostControls();
    }

    protected void HandleOnCaptchaQuestion(string question)
    {
        // An open popup is re-shown with the new question instead of creating another one.
        if (captchaPopupInstance_ != null)
        {
            captchaPopupInstance_.ShowPopup(question, repop: true);
        }
        else if (SafeZone != null)
        {
            // With no SafeZone, no popup is created and the question is not shown.
            captchaPopupInstance_ = CreatePrefab(captchaPopupPrefab, SafeZone);
            if (captchaPopupInstance_ != null)
            {
                captchaPopupInstance_.ShowPopup(question);
            }
            else
            {
                Debug.LogError("Unable to instantiate Captcha Popup.");
            }
        }
    }

    /* ***
     * UI Interaction and Update Helpers
     * *** */

    bool ValidateGameSetup(out string error)
    {
        // Checks run in order and stop at the first failure: UserList present, users at least
        // MinimumPlayers, then (when a validator exists) role count equals user count, then the
        // rule sets. For example, MinimumPlayers 7 with 5 users yields the localized message with
        // %number% replaced by 7.
        error = "";
        bool isValidGame = true;
        if (UserList != null)
        {
            List<LobbyUser> users = UserList.GetListData();
            if (users.Count < gameMode_.MinimumPlayers)
            {
                isValidGame = false;
                error = l10n("GUI_MIN_PLAYERS_IN_GAME").Replace("%number%", gameMode_.MinimumPlayers.ToString());
            }
            else if (roleListValidator_ != null)
            {
                // Cleared first, so reasons left by an earlier Validate call cannot leak into this
                // result.
                roleListValidator_.BrokenRules.Clear();

                List<Role> roles = RoleList.GetListData();
                if (roles.Count != users.Count)
                {
                    isValidGame = false;
                    error = l10n("GUI_CUSTOM_LOBBY_MUST_EQUAL_NUM_USERS");
                }
                else if (currentLobby_.GameMode.RoleListRuleSets != null)
                {
                    var isValid = roleListValidator_.Validate(roles);

                    // A failed validation blocks the start only when it left at least one reason;
                    // all reasons join into one newline-separated message.
                    if (!isValid && roleListValidator_.BrokenRules != null && roleListValidator_.BrokenRules.Count > 0)
                    {
                        isValidGame = false;
                        error = string.Join("\n", roleListValidator_.BrokenRules.ToArray());
                    }
                }
            }
        }
        else
        {
            isValidGame = false;
            if (gameMode_ != null)
            {
                error = l10n("GUI_MIN_PLAYERS_IN_GAME").Replace("%number%", gameMode_.MinimumPlayers.ToString());
            }
            else
            {
                error = l10n("GUI_UNKNOWN_ERROR");
            }
        }
        return isValidGame;
    }

    private void UpdateHostControls()
    {
        // Host controls apply only in custom lobbies; a host of a predefined lobby gets none.
        bool isHost = currentLobby_.GameMode.LobbyType == LobbyType.Custom && currentLobby_.IAmHost;
        StartGameButton.gameObject.SetActive(isHost);

        if (gameMode_ != null && gameMode_.Catalog != null && CatalogList != null)
        {
            // Visibility follows host status only when a catalog exists; otherwise Start has
            // already hidden these.
            HostControlsButton.gameObject.SetActive(isHost);
            AddRoleButtonGO.SetActive(isHost);
            if (isHost)
            {
                SetAddRoleButtonEnabled(isHost);
            }
        }

        // Remove buttons are re-shown or hidden for the items already in the list.
        foreach (RoleListItem item in RoleList.ListItems)
        {
            item.SetRemoveButtonVisible(gameMode_.LobbyType == LobbyType.Custom && currentLobby_.IAmHost);
        }
    }

    void SetStartGameButtonEnabled(bool enable)
    {
        StartGameButton.interactable = enable;
        // Enabled labels take the parsed hex color; disabled ones turn gray.
        StartGameButtonLabel.color = enable ? "#FDBF2DFF".ParseColor() : Color.gray;
    }

    void SetAddRoleButtonEnabled(bool enable)
    {
        AddRoleButton.interactable = enable;
        AddRoleButtonLabel.color = enable ? "#FDBF2DFF".ParseColor() : Color.gray;
    }

    void SetRemoveRoleButtonsEnabled(bool enable)
    {
        // Has no effect unless the local user is a custom-lobby host.
        if (gameMode_.LobbyType == LobbyType.Custom && currentLobby_.IAmHost)
        {
            foreach (RoleListItem item in RoleList.ListItems)
            {
                item.SetRemoveButtonEnabled(enable);
            }
        }
    }

    IEnumerator PlayTickTock()
    {
        float duration = 1.0f;
        // Nine sounds one second apart: Tick at i = 0, 2, 4, 6, 8 and Tock at 1, 3, 5, 7.
        int times = 9;
        for (int i = 0; i < times; i++)
        {
            if (i%2 == 0)
            {
                PlaySound("Sound/Home/Tick");
            }
            else
            {
                PlaySound("Sound/Home/Tock");
            }
            yield return new WaitForSeconds(duration);
        }
    }

    void OnDestroy()
    {
        // Removes the same service handlers Start added, so server events stop reaching this
        // destroyed controller.
        GlobalServiceLocator.LobbyService.OnUserJoinedLobby -= HandleServerOnUserJoinedLobby;
        GlobalServiceLocator.LobbyService.OnUserLeftLobby -= HandleServerOnUserLeftLobby;
        GlobalServiceLocator.LobbyService.OnHostClickedPossibleRoles -= HandleServerOnHostClickedPossibleRoles;
        GlobalServiceLocator.LobbyService.OnHostStartedGame -= HandleServerOnHostStartedGame;
        GlobalServiceLocator.LobbyService.OnStartCancelled -= HandleServerOnStartCancelled;
        GlobalServiceLocator.LobbyService.OnHostChanged -= HandleServerOnHostChanged;
        GlobalServiceLocator.LobbyService.OnRoleAdded -= HandleOnRoleAdded;
        GlobalServiceLocator.LobbyService.OnRoleRemoved -= HandleOnRoleRemoved;
        GlobalServiceLocator.LobbyService.OnPromotedToHost -= HandleOnPromotedToHost;
        GlobalServiceLocator.LobbyService.OnNoLongerHost -= HandleOnNoLongerHost;

        GlobalServiceLocator.UserService.OnCaptchaQuestion -= HandleOnCaptchaQuestion;

        Debug.Log("LobbySceneController destroyed.");
    }
}
