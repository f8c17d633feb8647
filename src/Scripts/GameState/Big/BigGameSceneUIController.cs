/*
 * Runs the large-layout game scene. OnGUI reads Ctrl+Shift keyboard shortcuts and Escape. Update
 * keeps the chat input focused unless a text-entry popup is open. Most server phase and vote
 * events refresh the graveyard target list, and day or night phases recolour the timer. Public
 * show/hide methods keep the role card, target list, role list, graveyard drawers and chat sizer
 * in step. Shortcuts and chat focus stay off until m_isGameReadyForChatBox is set at the first-day
 * transition.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BigGameSceneUIController : BaseGameSceneUIController
{
    [Header("TimerPanel")]
    public Color TimerProgressDayBackgroundColor;
    public Color TimerProgressNightBackgroundColor;
    public Image TimerProgressImage;
    
    [Header("GraveyardTargetMenu")]
    public GraveyardTargetMenuListController GraveyardTargetMenuController;

    public GraveyardActionPanelConfig BigGraveyardActionPanelConfig;

    [Header("Drawers")]
    public GamePanelDrawer RoleCardDrawer;
    public GYRLDualPanelDrawer GraveyardRoleListDualDrawer;

    [Header("Vertical Sizers")]
    public VerticalPanelSizer TargetMenuVerticalSizer;
    public VerticalPanelSizer ChatVerticalSizer;

    [Header("Maximize Tabs")]
    public GameObject RoleCardMaximizeTab;
  
    [Header("Burger")]
    public BigBurgerMenuController BurgerMenu;

    /// <summary>
    /// Only set to true in HandleServerOnFirstDayTransition, and never cleared here. Until then
    /// OnGUI ignores input and Update does not grab focus.
    /// </summary>
    private bool m_isGameReadyForChatBox = false;

    protected override IEnumerator Start()
    {
        // Services must be ready first, because the lines below use
        // GlobalServiceLocator.UserService.
        yield return new WaitForServiceInitialization();

        // Base Start is launched as its own coroutine and not awaited. It runs up to its first
        // yield, then the setup below continues.
        StartCoroutine(base.Start());

        // Both tabs start hidden. The maximize tab only reappears in HideRoleCard.
        TargetMenuFilters.GraveyardTab.SetActive(false);
        RoleCardMaximizeTab.SetActive(false);
        BurgerMenu.OnLeaveGame.AddListener(HandleLeaveGame);
        GraveyardTargetMenuController.OnTargetEvent += HandleOnTargetEvent;
        OnRefreshNotification += HandleOnRefreshGraveyard;
        GlobalServiceLocator.UserService.OnAutoexpandEnabledSettingChanged += HandleOnAutoexpandEnabledSettingChanged;
    }

    protected override void OnDestroy()
    {
        // The global user service keeps a reference to this handler. Removing it stops callbacks
        // into this destroyed object.
        GlobalServiceLocator.UserService.OnAutoexpandEnabledSettingChanged -= HandleOnAutoexpandEnabledSettingChanged;

        base.OnDestroy();
    }

    private void OnGUI()
    {
        if (!m_isGameReadyForChatBox)
            return;

        // Shortcuts are ignored before play starts, during role info and the first-day transition,
        // and at game end.
        if (ActiveGameState.CurrentPhase == GameState.Phase.Initial || ActiveGameState.CurrentPhase == GameState.Phase.FirstDayTransition ||
            ActiveGameState.CurrentPhase == GameState.Phase.EndGame || ActiveGameState.CurrentPhase == GameState.Phase.RoleInfo)
            return;

        var e = Event.current;

        // Every shortcut below requires Ctrl and Shift, except Escape. OnGUI can run several times
        // per frame, but only the KeyDown event passes these checks.
        if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.N)
        {
            OpenNotepad();
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.L)
        {
            // The same open/close test as HandleClickLastWill: close the will if it is visibly
            // open, otherwise open it.
            if (MyLastWill != null && MyLastWill.gameObject.activeInHierarchy && MyLastWill.gameObject.activeSelf && !MyLastWill.IsClosed)
                MyLastWill.Close(true);
            else
                OpenLastWill();
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.D)
        {
            // Only an editable death note is closed. With a read-only note, or none, a new one
            // opens only while DeathNotePanel is visible.
            if (m_myDeathNote != null && m_myDeathNote.isActiveAndEnabled && !m_myDeathNote.ReadOnly && m_myDeathNote.gameObject.activeInHierarchy && m_myDeathNote.gameObject.activeSelf)
                m_myDeathNote.Close(true);
            else if (DeathNotePanel.gameObject.activeInHierarchy && DeathNotePanel.gameObject.activeSelf)
                OpenDeathNote();
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.C)
        {
            ChatLog.SetActive(!ChatLog.activeInHierarchy);
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.T)
        {
            // Scroll whichever is visible: the chat log when it is active, otherwise the main
            // chat.
            if (ChatLog.activeInHierarchy && ChatLog.activeSelf)
                StartCoroutine(ScrollChatLogToTop(0));
            else
                StartCoroutine(ScrollChatToTop(0));
        }
        else if (e.type == EventType.KeyDown && e.shift && e.control && e.keyCode == KeyCode.B)
        {
            if (ChatLog.activeInHierarchy && ChatLog.activeSelf)
                StartCoroutine(ScrollChatLogToBottom(0));
            else
                StartCoroutine(ScrollChatToBottom(0));
        }
        else if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Escape && !IsTextEditablePopupsOpen())
        {
            BurgerMenu.RequestToggleBurgerMenu();
        }
    }

    void Update()
    {
        if (m_isGameReadyForChatBox)
        {
            // Runs every frame once the game is ready, so focus returns to the chat whenever
            // nothing else needs text input.
            SetFocusToChatBox();
        }
    }

    /// <summary>
    /// set cursor to chat input if focus switches from it and other popups are not currently open
    /// </summary>
    private void SetFocusToChatBox()
    {
        // The isFocused check stops the field from being re-activated every frame while it already
        // has focus. The popup check stops the chat from taking focus away from a will, note,
        // report, captcha or forger window.
        if (ChatboxController != null && ChatboxController.chatInput != null && !ChatboxController.chatInput.isFocused && ChatboxController.chatInput.isActiveAndEnabled
            && ChatboxController.chatInput.IsInteractable() && !IsTextEditablePopupsOpen())
        {
            EventSystem.current.SetSelectedGameObject(ChatboxController.chatInput.gameObject);
            ChatboxController.chatInput.ActivateInputField();
            // The caret goes to the end of the existing text without selecting it, so typing
            // appends.
            ChatboxController.chatInput.MoveToEndOfLine(false, false);
        }
    }

    /// <summary>
    /// return true if any popup is open that takes text input from the player
    /// </summary>
    private bool IsTextEditablePopupsOpen()
    {
        // True if any of these is open: an editable last will, an editable death note, the
        // notepad, a report dialog, a captcha popup, or an aux menu whose controller is a shown
        // ForgerAbilityController.
        bool otherPopupsOpen = false;

        //ensure no other popups that take text input are open
        if (MyLastWill != null && MyLastWill.gameObject.activeInHierarchy && MyLastWill.gameObject.activeSelf && !MyLastWill.IsClosed ||
            m_myDeathNote != null && m_myDeathNote.isActiveAndEnabled && !m_myDeathNote.ReadOnly && m_myDeathNote.gameObject.activeInHierarchy && m_myDeathNote.gameObject.activeSelf ||
            Notepad != null && Notepad.activeInHierarchy && Notepad.activeSelf ||
            m_currentReportDialog != null || m_captchaPopupInstance != null ||
            (m_auxTargetMenuGO != null && m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>() != null &&
            m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>() is ForgerAbilityController && 
            m_auxTargetMenuGO.activeInHierarchy && m_auxTargetMenuGO.activeSelf && (m_auxTargetMenuGO.GetComponent<AuxAbilityMenuController>() as ForgerAbilityController).IsShown))
            otherPopupsOpen = true;

        return otherPopupsOpen;
    }

    protected override void HandleWhisper(TargetEvent evt)
    {
        base.HandleWhisper(evt);

        // The base handler fills in the whisper. The coroutine then focuses the chat and puts the
        // caret after the inserted text.
        StartCoroutine(PositionAndFocusInputCursor());
    }

    /// <summary>
    /// set keyboard cursor into chat input, but wait until the whisper is populated and then move the text cursor to the end
    /// </summary>
    /// <returns></returns>
    IEnumerator PositionAndFocusInputCursor()
    {
        // Focus is only forced when the chat is not already focused. The one-frame yield lets the
        // whisper callback write its text first.
        if (!ChatboxController.chatInput.isFocused)
        {
            //wait for set whisper callback to populate message
            yield return null;

            EventSystem.current.SetSelectedGameObject(ChatboxController.chatInput.gameObject);
            ChatboxController.chatInput.ActivateInputField();
            ChatboxController.chatInput.Select();
        }

        //wait for input field to setup fully
        yield return null;

        // Runs a frame after activation, once the field is set up, so the caret lands after the
        // whisper text rather than being reset.
        ChatboxController.chatInput.MoveToEndOfLine(false, false);
    }

    public override void HandleClickLastWill()
    {
        PlaySound("Sound/Common/ClickSound");

        if (MyLastWill != null && MyLastWill.gameObject.activeInHierarchy && MyLastWill.gameObject.activeSelf && !MyLastWill.IsClosed)
            MyLastWill.Close(true);
        else
            OpenLastWill();
    }

    public void OpenNotepad()
    {
        // Toggles on activeInHierarchy. If a parent is inactive, the notepad is switched on rather
        // than off.
        bool isActive = !Notepad.activeInHierarchy;
        
        Notepad.SetActive(isActive);
    }

    private void HandleOnRefreshGraveyard()
    {
        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnFirstDayTransition()
    {
        base.HandleServerOnFirstDayTransition();

        // From here on, shortcuts and per-frame chat focus are enabled.
        GraveyardTargetMenuController.RefreshList();

        m_isGameReadyForChatBox = true;
    }

    protected override void HandleServerOnFirstDay()
    {
        base.HandleServerOnFirstDay();

        GraveyardTargetMenuController.RefreshList();
        // The timer colour changes only on first day, day transition (day colour) and night (night
        // colour). The night transition itself leaves the colour unchanged.
        TimerProgressImage.color = TimerProgressDayBackgroundColor;
    }

    protected override void HandleServerOnDayTransition(int dayNumber)
    {
        base.HandleServerOnDayTransition(dayNumber);

        GraveyardTargetMenuController.RefreshList();

        TimerProgressImage.color = TimerProgressDayBackgroundColor;
    }

    protected override void HandleServerOnNightTransition(int nightNumber)
    {
        base.HandleServerOnNightTransition(nightNumber);

        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnNight(int nightNumber)
    {
        base.HandleServerOnNight(nightNumber);

        GraveyardTargetMenuController.RefreshList();

        TimerProgressImage.color = TimerProgressNightBackgroundColor;
    }

    protected override void HandleServerOnDiscussion()
    {
        base.HandleServerOnDiscussion();

        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnVoting(int timeLeft)
    {
        base.HandleServerOnVoting(timeLeft);

        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnDefenseTransition()
    {
        base.HandleServerOnDefenseTransition();

        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnCovenGotNecronomicon(int position)
    {
        base.HandleServerOnCovenGotNecronomicon(position);
    
        GraveyardTargetMenuController.RefreshList();
    }
    
    protected override void HandleServerOnNecronomiconChangedHands(int lostPosition, int gainedPosition)
    {
        base.HandleServerOnNecronomiconChangedHands(lostPosition, gainedPosition);
    
        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleOnAbilityTargetsChanged(System.Collections.Generic.List<Player> abilityTargets)
    {
        base.HandleOnAbilityTargetsChanged(abilityTargets);

        GraveyardTargetMenuController.RefreshList();
    }

    protected override void HandleServerOnUserVoted(int sourcePosition, int targetPosition)
    {
        base.HandleServerOnUserVoted(sourcePosition, targetPosition);

        // Vote events refresh only the affected rows. A changed vote refreshes both the old and
        // the new target.
        GraveyardTargetMenuController.RefreshTarget(targetPosition);
    }

    protected override void HandleServerOnUserCanceledVote(int sourcePosition, int targetPosition)
    {
        base.HandleServerOnUserCanceledVote(sourcePosition, targetPosition);

        GraveyardTargetMenuController.RefreshTarget(targetPosition);
    }

    protected override void HandleServerOnUserChangedVote(int sourcePosition, int previousTargetPosition, int currentTargetPosition)
    {
        base.HandleServerOnUserChangedVote(sourcePosition, previousTargetPosition, currentTargetPosition);

        GraveyardTargetMenuController.RefreshTarget(previousTargetPosition);
        GraveyardTargetMenuController.RefreshTarget(currentTargetPosition);
    }

    protected override void HandleServerOnUserDisconnected(Player player)
    {
        base.HandleServerOnUserDisconnected(player);

        GraveyardTargetMenuController.RefreshTarget(player.Position);
    }

    protected override void PopulateTargetMenu()
    {
        base.PopulateTargetMenu();

        // The list is cleared first, so repeated calls rebuild it instead of adding duplicates.
        GraveyardTargetMenuController.Clear();

        foreach (Player player in ActiveGameState.Players)
        {
            GraveyardActionPanelController actionPanelPrefab;

            // The lookup uses the local player's role, not the row's player, so every row gets the
            // same prefab. The config default is used when no entry matches that role id.
            var graveyardAction = BigGraveyardActionPanelConfig.ActionPanelPrefabs.Find(item => item.RoleId == ActiveGameState.Me.CurrentRole.Id);

            if (graveyardAction != null)
                actionPanelPrefab = graveyardAction.ActionPanelPrefab;
            else
                actionPanelPrefab = BigGraveyardActionPanelConfig.ActionPanelDefaultPrefab;

            GraveyardTargetMenuController.AddItem(actionPanelPrefab, new Target(ActiveGameState, player.Position));
        }

        // Rows are added in player order, then re-sorted by death order.
        GraveyardTargetMenuController.SortByDeathOrder();
    }

    private void HandleOnAutoexpandEnabledSettingChanged(bool isEnabled)
    {
        // Turning auto-expand on fills empty space. The chat expands if neither the graveyard nor
        // the role list is shown, and the target list expands if the role card is hidden.
        if (isEnabled)
        {
            //If the role list/graveyard is fully contracted and the chat is shown and not expanded, expand the chat
            if (GraveyardRoleListDualDrawer != null && ChatVerticalSizer != null 
                && !GraveyardRoleListDualDrawer.IsGraveyardShown && !GraveyardRoleListDualDrawer.IsRoleListEitherShown && !ChatVerticalSizer.IsExpanded)
                ChatVerticalSizer.Expand();

            if (RoleCardDrawer != null && TargetMenuVerticalSizer != null
                && !RoleCardDrawer.IsShown && !TargetMenuVerticalSizer.IsExpanded)
                TargetMenuVerticalSizer.Expand();
        }
        else
        {
            // Turning it off contracts only sizers that are active and currently expanded.
            if(ChatVerticalSizer != null && ChatVerticalSizer.isActiveAndEnabled && ChatVerticalSizer.IsExpanded)
                ChatVerticalSizer.Contract();

            if (TargetMenuVerticalSizer != null && TargetMenuVerticalSizer.isActiveAndEnabled && TargetMenuVerticalSizer.IsExpanded)
                TargetMenuVerticalSizer.Contract();
        }
    }

    /// <summary>
    /// slide up role card and slide down target list, and disable maximize tab
    /// </summary>
    public void ShowRoleCard()
    {
        //slide role card up
        RoleCardDrawer.Show();

        RoleCardMaximizeTab.SetActive(false);

        //slide target list down
        TargetMenuVerticalSizer.Contract();
    }

    /// <summary>
    /// slide down role card and slide up target list, and enable maximize tab
    /// </summary>
    public void HideRoleCard()
    {
        //slide down the role card
        RoleCardDrawer.Hide();

        RoleCardMaximizeTab.SetActive(true);

        //slide up the target list
        TargetMenuVerticalSizer.Expand();
    }

    /// <summary>
    /// slide up role list, contract chat
    /// </summary>
    public void ShowRoleList()
    {
        GraveyardRoleListDualDrawer.ShowRoleList();

        if (ChatVerticalSizer.IsExpanded)
        {
            ChatVerticalSizer.Contract();

            // Scrolling waits for the chat's slide time so it happens after the resize. With
            // SlideTime 0.3, the chat jumps to the bottom after 0.3 seconds.
            float sliderTime = ChatVerticalSizer.SlideTime;
            StartCoroutine(ScrollChatToBottom(sliderTime));
        }
    }

    /// <summary>
    /// slide down role list, expand chat
    /// </summary>
    public void HideRoleList()
    {
        // Role card and role list popups are closed before the drawer hides.
        if (m_roleCardPopupInstance != null)
            m_roleCardPopupInstance.Close();

        if (m_roleListPopupInstance != null)
            m_roleListPopupInstance.Close();

        GraveyardRoleListDualDrawer.HideRoleList();

        // The graveyard and role list share one drawer area, so the chat expands only when both
        // are hidden.
        if (!GraveyardRoleListDualDrawer.IsGraveyardShown)
            ChatVerticalSizer.Expand();
    }

    /// <summary>
    /// slide up graveyard, contract chat
    /// </summary>
    public void ShowGraveyard()
    {
        GraveyardRoleListDualDrawer.ShowGraveyard();

        if (ChatVerticalSizer.IsExpanded)
        {
            ChatVerticalSizer.Contract();

            float sliderTime = ChatVerticalSizer.SlideTime;
            StartCoroutine(ScrollChatToBottom(sliderTime));
        }
    }

    /// <summary>
    /// slide down graveyard, expand chat
    /// </summary>
    public void HideGraveyard()
    {
        GraveyardRoleListDualDrawer.HideGraveyard();

        // The chat expands only if the role list is neither fully shown nor mid-shown.
        if (!GraveyardRoleListDualDrawer.IsRoleListShown && !GraveyardRoleListDualDrawer.IsRoleListMidShown)
            ChatVerticalSizer.Expand();
    }

    /// <summary>
    /// In these scroll coroutines, scrollbar value 0 is used for bottom and 1 for top. Even with a
    /// delay of 0, the value is set after a yield, not during the call.
    /// </summary>
    IEnumerator ScrollChatToBottom(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatboxController.chatScrollBar.value = 0;
    }

    IEnumerator ScrollChatToTop(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatboxController.chatScrollBar.value = 1;
    }

    IEnumerator ScrollChatLogToBottom(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatlogController.chatScrollBar.value = 0;
    }

    IEnumerator ScrollChatLogToTop(float delay)
    {
        yield return new WaitForSeconds(delay);
        ChatlogController.chatScrollBar.value = 1;
    }
}
