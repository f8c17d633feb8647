/*
 * Drives the pre-game screens: name picking, then the role reveal, then unloading the scene when
 * the first day begins. Start waits for services and for the game mode to exist, subscribes to
 * game and user service events, schedules the name-picking timer, and shows the name panel and
 * chat behind a loading panel. Server events then move the screen along through the handlers. Role
 * info swaps the name panel for the role wheel, role lots info fills the wheel's lots and equipped
 * scrolls, and the first-day transition hides the reveal and unloads the scene after a sound cue.
 * OnDestroy detaches the handlers Start attached, provided the game service still exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasePreGameSceneController : UIController
{
    public GameObject BugReportPrefab;
    public CaptchaPopupController captchaPopupPrefab;
    public GameObject LoadingPanel;

    [Header("Pick Names")]
    public GameObject PickNamesPanel;
    public TMPro.TMP_InputField PickNamesInput;
    public TimedBehavior PickNamesTimer;

    [Header("Role Reveal")]
    public RoleRevealController RoleRevealPanel;

    [Header("Sound Control Panel")]
    public GameObject SoundControlPanelGO;

    /// <summary>
    /// Filled in Start with the timing profile values for the RoleInfo and FirstDay phases.
    /// </summary>
    protected Dictionary<GameState.Phase, int> PhaseTimers = new Dictionary<GameState.Phase, int>();

    [Header("Chat")]
    public ChatController ChatboxController;

    [Header("Panels")]
    public RectTransform ChatPanel;
    public RectTransform SafeZone;

    [Header("Audio")]
    public AudioListener PreGameAudioListener;

    protected GameState ActiveGameState;
    protected DialogController m_activeDialog;

    protected CaptchaPopupController m_captchaPopupInstance;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so nothing below the waits executes until
    /// services and a game mode exist; server events raised before then reach none of these
    /// handlers.
    /// </summary>
    IEnumerator Start()
    {
        // wait for base service initialization.
        yield return new WaitForServiceInitialization();

        // need to wait for the game to start before proceeding.
        while (GlobalServiceLocator.GameService.ActiveGameState.GameMode == null)
        {
            yield return null;
        }

        // fade out lobby music
        StopMusic(null);
        PlayMusic(
            "Sound/Home/SelectionMusic",
            true,
            AudioController.AudioChannel.Music);

        LoadingPanel.SetActive(true);
        // Cached only once GameMode is set; the role-info handler reads the timing profile through
        // it.
        ActiveGameState = GlobalServiceLocator.GameService.ActiveGameState;

        Debug.Log("Initializing PreGameSceneUIController listeners.");
        GlobalServiceLocator.GameService.OnRoleInfo += HandleServerOnRoleInfo;
        GlobalServiceLocator.GameService.OnRoleLotsInfo += HandleServerOnRoleLotsInfo;
        GlobalServiceLocator.GameService.OnFirstDayTransition += HandleServerOnFirstDayTransition;
        GlobalServiceLocator.GameService.OnScrollConsumed += HandleServerOnScrollConsumed;
        GlobalServiceLocator.UserService.OnCaptchaQuestion += HandleOnCaptchaQuestion;

        PhaseTimers.Add(GameState.Phase.RoleInfo, ActiveGameState.GameMode.TimingProfile["role_info"]);
        PhaseTimers.Add(GameState.Phase.FirstDay, ActiveGameState.GameMode.TimingProfile["first_day"]);

        // set the end of the pick names screen
        DateTime targetTime = GlobalServiceLocator.GameService.PickNamesEndTime;
        Debug.LogFormat("Setting pick names end time to: {0}", targetTime);
        // Uses the end time supplied by the game service, whereas the role reveal timer is
        // computed from the local clock.
        PickNamesTimer.ScheduleAt(targetTime);

        PickNamesPanel.SetActive(true);
        ChatPanel.gameObject.SetActive(true);

        // Prefills the saved in-game name so the player can confirm it without retyping.
        PickNamesInput.text = GlobalServiceLocator.UserService.Selections.inGameName;

        // Handles a captcha question that was already pending before the subscription above.
        CheckForActiveCaptcha();

        // preload sounds
        PreloadSounds(new string[] { "Sound/Game/DiscussionMusic", "Sound/Common/FireSwitchLong" });

        // Both handlers are one-shot: each removes itself the first time it runs.
        GlobalServiceLocator.GameService.OnGameEnabled += GameSceneEnabled;
        GlobalServiceLocator.GameService.OnLoadComplete += GameSceneLoadComplete;
    }

    protected virtual void SetFocusToNameInput()
    {
    }
      
    void CheckForActiveCaptcha()
    {
        if (GlobalServiceLocator.UserService.CaptchaActiveQuestion.Length > 0)
        {
            HandleOnCaptchaQuestion(GlobalServiceLocator.UserService.CaptchaActiveQuestion);
        }
    }

    public void HandleUserPickedName(string text)
    {
        // Acts only in a frame where Return or keypad Enter went down; the text is not trimmed
        // here, so " ab " counts as 4 characters.
        if (Input.GetKeyDown(KeyCode.Return)||
            Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            // Accepted lengths are 1 to 16 inclusive; anything else plays the error sound and
            // leaves the field as it is.
            if (text.Length > 0 && text.Length <= 16)
            {
                SubmitName(text);
            }
            else
            {
                PlaySound("Sound/Common/Error");
            }            
        }
    }

    public void HandleUserSubmittedName()
    {
        // Trims first, so whitespace-only input becomes empty and is not sent; the field is
        // cleared whether or not a name went out, and no error sound plays.
        var text = PickNamesInput.text.Trim();
        if (text.Length > 0 && text.Length <= 16)
        {
            SubmitName(text);
        }
        PickNamesInput.text = string.Empty;
    }

    // Submit the name entry
    void SubmitName(string gameName)
    {
        PlaySound("Sound/Common/ClickSound");
        PickNamesInput.text = string.Empty;
        GlobalServiceLocator.GameService.PickName(gameName);    
    }

    void GameSceneEnabled()
    {
        // Removes itself so the listener is destroyed at most once.
        GlobalServiceLocator.GameService.OnGameEnabled -= GameSceneEnabled;

        if (PreGameAudioListener != null)
        {
            Debug.Log("Destroying PreGame Scene audio listener.");
            // DestroyImmediate removes the component in this frame instead of at the end of it.
            DestroyImmediate(PreGameAudioListener);
        }
    }

    void GameSceneLoadComplete()
    {
        GlobalServiceLocator.GameService.OnLoadComplete -= GameSceneLoadComplete;

        // Hiding the loading panel and moving focus wait for the game service's load-complete
        // event.
        LoadingPanel.SetActive(false);

        // change input focus to the name input
        SetFocusToNameInput();
    }

    void HandleServerOnRoleInfo()
    {
        Debug.Log("Entered HandleServerOnRoleInfo");
        Player me = GlobalServiceLocator.GameService.ActiveGameState.Me;

        PickNamesPanel.SetActive(false);
        ChatPanel.gameObject.SetActive(false);
        // Reveal deadline is now plus the role_info seconds from the timing profile, measured on
        // the local clock.
        RoleRevealPanel.Timer.ScheduleAt(DateTime.Now.AddSeconds(ActiveGameState.GameMode.TimingProfile["role_info"]));
        RoleRevealPanel.SetSelectedRole(me.CurrentRole);
        RoleRevealPanel.Show();
        RoleRevealPanel.SpinRoleWheel();
    }

    void HandleServerOnRoleLotsInfo(List<RoleLotInfo> roleLotInfo)
    {
        GameRules ruleset = GlobalServiceLocator.GameRulesService.GetGameRules();
        // Keyed by the rule set's Role for each RoleId; two entries with the same RoleId make Add
        // throw ArgumentException.
        Dictionary<Role, RoleLotInfo> lotDictionary = new Dictionary<Role, RoleLotInfo>();

        foreach (var info in roleLotInfo)
        {
            lotDictionary.Add(ruleset.Roles[info.RoleId], info);
        }

        RoleRevealPanel.SetRoleLotInfo(lotDictionary);

        // check for equipped scrolls
        var noScrollsEquipped = true;
        // A scroll is added only if its data id is not -2 and the inventory owns it; if none
        // qualifies, the None label is enabled.
        foreach (int scrollId in GlobalServiceLocator.UserService.Selections.scrolls)
        {
            CustomizationScrollData scroll = GlobalServiceLocator.CustomizationService.GetScrollData(scrollId);
            if (scroll.id != -2)
            {
                if (GlobalServiceLocator.UserService.Inventory.OwnsItem(UserItemType.Scroll, scroll.id))
                {
                    RoleRevealPanel.AddScroll(scroll);
                    noScrollsEquipped = false;
                }
            }
        }

        // enable the "None" label
        RoleRevealPanel.EnableNoEquippedScrollsLabel(noScrollsEquipped);
    }

    // Called when it becomes the first day.
    void HandleServerOnFirstDayTransition()
    {
        SoundControlPanelGO.SetActive(false);
        RoleRevealPanel.Hide();

        StartCoroutine(UnloadPreGame());
    }

    /// <summary>
    /// A 1.3 s pause, the switch sound, then 1.7 s for it to play: the scene unloads about 3 s
    /// after the first-day event.
    /// </summary>
    IEnumerator UnloadPreGame()
    {
        // transition pause before playing switch sound
        yield return new WaitForSeconds(1.3f);

        // play switch click sound
        PlaySound("Sound/Common/FireSwitchLong");

        // wait for sound to finish
        yield return new WaitForSeconds(1.7f);

        // unload it inside lobby scene
        GlobalServiceLocator.ApplicationService.UnloadScene(Scene.PreGame);
    }

    // Called when the server notifies of a scroll effectiveness (partially or totally consumed)
    void HandleServerOnScrollConsumed(int scrollId)
    {
        var scroll = GlobalServiceLocator.CustomizationService.GetScrollData(scrollId);
        // Ids that resolve to no scroll data are ignored.
        if (scroll != null)
        {
            RoleRevealPanel.SetConsumedScroll(scroll);
        }
    }

    void HandleOnCaptchaQuestion(string question)
    {
        // An existing popup is reused and given true as its second argument, while a newly created
        // one gets false; with no popup and no SafeZone to hold one, the question is dropped.
        if (m_captchaPopupInstance != null)
        {
            m_captchaPopupInstance.ShowPopup(question, true);
        }
        else if (SafeZone != null)
        {
            m_captchaPopupInstance = CreatePrefab(captchaPopupPrefab, SafeZone);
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

    public void HandleClickPlayClickSound(bool isActive)
    {
        // Plays only when the toggle turns on, not when it turns off.
        if (isActive)
        {
            PlaySound("Sound/Common/ClickSound");
        }
    }

    void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so this also works if the object
        // is destroyed before Start subscribed; the user service unsubscription sits inside this
        // same check.
        if (GlobalServiceLocator.GameService != null)
        {
            GlobalServiceLocator.GameService.OnGameEnabled -= GameSceneEnabled;
            GlobalServiceLocator.GameService.OnLoadComplete -= GameSceneLoadComplete;
            GlobalServiceLocator.GameService.OnRoleInfo -= HandleServerOnRoleInfo;
            GlobalServiceLocator.GameService.OnRoleLotsInfo -= HandleServerOnRoleLotsInfo;
            GlobalServiceLocator.GameService.OnFirstDayTransition -= HandleServerOnFirstDayTransition;
            GlobalServiceLocator.GameService.OnScrollConsumed -= HandleServerOnScrollConsumed;
            GlobalServiceLocator.UserService.OnCaptchaQuestion -= HandleOnCaptchaQuestion;
            Debug.Log("PreGameSceneUIController listeners destroyed.");
        }
    }
}
