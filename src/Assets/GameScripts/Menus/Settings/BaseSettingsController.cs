/*
 * Drives a settings screen in which each property mirrors one user setting and passes a changed
 * value to the user service, while three dropdowns are rebuilt from localization data. Start waits
 * for the services. On the login scenes it then copies any saved PlayerPrefs values into the user
 * settings object. After that it fills the widgets through RefreshSettings and subscribes to
 * toggle clicks and user service events. InitializeDropdowns fills the three dropdowns and decides
 * which language rows are visible for the scene. Settings are saved through the user service on
 * disable and again on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class BaseSettingsController : UIController
{
    /// <summary>
    /// Maps each queue dropdown position to its language. It is rebuilt in
    /// PopulateQueueLanguageDropdown, so a list position equals that entry's Index and
    /// QueueLanguage can index the list directly.
    /// </summary>
    private List<QueueLanguageDropdownMapper> queueLanguageMapper = new List<QueueLanguageDropdownMapper>();
    /// <summary>
    /// Holds the same mapping for the UI language dropdown, built from languages flagged Active
    /// rather than QueueActive.
    /// </summary>
    private List<QueueLanguageDropdownMapper> UILanguageMapper = new List<QueueLanguageDropdownMapper>();

    [Header("Setting Controls")]
    public ToggleCustomClick MusicEnabledToggle = null;
    public ToggleCustomClick SoundEffectsEnabledToggle = null;
    public Slider MusicVolumeSlider = null;
    public Slider SoundEffectsVolumeSlider = null;
    public ToggleCustomClick PlayerNumbersEnabledToggle = null;
    public ToggleCustomClick ExtendedPlayerNumbersEnabledToggle = null;
    public ToggleCustomClick ChatFilterEnabledToggle = null;
    public ToggleCustomClick HideCustomizationsEnabledToggle = null;
    public ToggleCustomClick ClassicSkinsOnlyEnabledToggle = null;
    public ToggleCustomClick HidePetsEnabledToggle = null;
    public ToggleCustomClick EnvironmentalEffectsEnabledToggle = null;
    public TMP_Dropdown queueLanguageDropdown = null;
    public TMP_Dropdown tutorialBehaviorDropdown = null;
    public TMP_Dropdown UILanguageDropdown = null;
    public ToggleCustomClick BugReportingEnabledToggle = null;
    public ToggleCustomClick ToasterEnabledToggle = null;

    public GameObject queueLanguageGO;
    public GameObject UILanguageGO;
    public GameObject tutorialGO;
    public GameObject reloadPanelGO;

    /// <summary>
    /// The PlayerPrefs keys read in Start are this prefix plus the name of a UserSettings.Type
    /// member, for example the prefix followed by "MusicVolume".
    /// </summary>
    protected readonly string KEY_PREFIX = UserSettings.USER_SETTING_KEY_PREFIX;
    
    /// <summary>
    /// Backing fields start at false or zero, and each setter passes a value on only when it
    /// changes, so a first assignment of the default value never reaches the user service.
    /// </summary>
    private bool musicEnabled_ = false;
    private bool soundEffectsEnabled_ = false;
    private float musicVolume_ = 0.0f;
    private float soundEffectsVolume_ = 0.0f;
    private bool playerNumbersEnabled_ = false;
    private bool extendedPlayerNumbersEnabled_ = false;
    private bool chatFilterEnabled_ = false;
    private bool hideCustomizationsEnabled_ = false;
    private bool classicSkinsOnlyEnabled_ = false;
    private bool hidePetsEnabled_ = false;
    private bool displaySteamPopup_ = false;
    /// <summary>
    /// Holds a dropdown position, not a language id; the setter translates the position through
    /// queueLanguageMapper.
    /// </summary>
    private int queueLanguage_;
    /// <summary>
    /// Holds a language id, unlike queueLanguage_, which holds a dropdown position.
    /// </summary>
    private int uiLanguage_;
    /// <summary>
    /// Holds the tutorial dropdown position, which is also the stored setting value (0, 1 or 2).
    /// </summary>
    private int tutorialBehavior_;
    private bool environmentalEffectsEnabled_ = false;
    private bool toasterEnabled_ = false;
    private bool bugReportingEnabled_ = false;

    public bool MusicEnabled
    {
        get
        {
            return musicEnabled_;
        }
        set
        {
            if (musicEnabled_ != value)
            {
                musicEnabled_ = value;
                // The value is inverted on the way out because the service keeps a muted flag, so
                // enabling music sends SetMusicMuted(false).
                GlobalServiceLocator.UserService.SetMusicMuted(!musicEnabled_);
            }
        }
    }

    public bool SoundEffectsEnabled
    {
        get
        {
            return soundEffectsEnabled_;
        }
        set
        {
            if (soundEffectsEnabled_ != value)
            {
                soundEffectsEnabled_ = value;
                // Uses the same inversion as MusicEnabled: enabled true is sent as muted false.
                GlobalServiceLocator.UserService.SetSoundEffectsMuted(!soundEffectsEnabled_);
            }
        }
    }

    public float MusicVolume
    {
        get
        {
            return musicVolume_;
        }
        set
        {
            // Anything under 0.01 snaps to exactly 0 and is always passed on, even when the volume
            // is already 0, so a slider dragged near the bottom reaches true silence.
            if (value < 0.01f)
            {
                musicVolume_ = 0.0f;
                GlobalServiceLocator.UserService.SetMusicVolume(musicVolume_);
                return;
            }

            // Other values are passed on only when the whole percentage changes. From 0.505 (50),
            // a new value of 0.535 (53) is stored and sent, while 0.509 (still 50) is dropped and
            // the getter keeps returning 0.505.
            if ((int)(musicVolume_ * 100) != (int)(value * 100))
            {
                musicVolume_ = value;
                GlobalServiceLocator.UserService.SetMusicVolume(musicVolume_);
            }
        }
    }

    public float SoundEffectsVolume
    {
        get
        {
            return soundEffectsVolume_;
        }
        set
        {
            if (value < 0.01f)
            {
                soundEffectsVolume_ = 0.0f;
                GlobalServiceLocator.UserService.SetSoundEffectsVolume(soundEffectsVolume_);
                return;
            }

            // Uses the same whole-percentage threshold as MusicVolume, so moves of less than one
            // percent are neither stored nor sent.
            if ((int)(soundEffectsVolume_ * 100) != (int)(value * 100))
            {
                soundEffectsVolume_ = value;
                GlobalServiceLocator.UserService.SetSoundEffectsVolume(soundEffectsVolume_);
            }
        }
    }

    /// <summary>
    /// This property and the boolean properties below pass the value on unchanged, with no
    /// inversion, and only when it differs from the current field.
    /// </summary>
    public bool PlayerNumbersEnabled
    {
        get
        {
            return playerNumbersEnabled_;
        }
        set
        {
            if (playerNumbersEnabled_ != value)
            {
                playerNumbersEnabled_ = value;
                GlobalServiceLocator.UserService.SetPlayerNumbersEnabled(playerNumbersEnabled_);
            }
        }
    }

    public bool ExtendedPlayerNumbersEnabled
    {
        get
        {
            return extendedPlayerNumbersEnabled_;
        }
        set
        {
            if (extendedPlayerNumbersEnabled_ != value)
            {
                extendedPlayerNumbersEnabled_ = value;
                GlobalServiceLocator.UserService.SetExtendedPlayerNumbersEnabled(extendedPlayerNumbersEnabled_);
            }
        }
    }

    public bool ChatFilterEnabled
    {
        get
        {
            return chatFilterEnabled_;
        }
        set
        {
            if (chatFilterEnabled_ != value)
            {
                chatFilterEnabled_ = value;
                GlobalServiceLocator.UserService.SetChatFilterEnabled(chatFilterEnabled_);
            }
        }
    }

    public bool HideCustomizationsEnabled
    {
        get
        {
            return hideCustomizationsEnabled_;
        }
        set
        {
            if (hideCustomizationsEnabled_ != value)
            {
                hideCustomizationsEnabled_ = value;
                GlobalServiceLocator.UserService.SetHideCustomizationsEnabled(hideCustomizationsEnabled_);
            }
        }
    }

    public bool ClassicSkinsOnlyEnabled
    {
        get
        {
            return classicSkinsOnlyEnabled_;
        }
        set
        {
            if (classicSkinsOnlyEnabled_ != value)
            {
                classicSkinsOnlyEnabled_ = value;
                GlobalServiceLocator.UserService.SetClassicSkinsOnlyEnabled(classicSkinsOnlyEnabled_);
            }
        }
    }

    public bool HidePetsEnabled
    {
        get
        {
            return hidePetsEnabled_;
        }
        set
        {
            if (hidePetsEnabled_ != value)
            {
                hidePetsEnabled_ = value;
                GlobalServiceLocator.UserService.SetHidePetsEnabled(hidePetsEnabled_);
            }
        }
    }

    public bool DisplaySteamPopup
    {
        get
        {
            return displaySteamPopup_;
        }
        set
        {
            if (displaySteamPopup_ != value)
            {
                displaySteamPopup_ = value;
                // The service call and the Start key both use the DisplaySteamPromoPopup name,
                // which differs from this property's name.
                GlobalServiceLocator.UserService.SetDisplaySteamPromoPopup(displaySteamPopup_);
            }
        }
    }

    /// <summary>
    /// Takes a dropdown index. The change check compares indexes, so assigning index 0 first does
    /// nothing because the field already starts at 0.
    /// </summary>
    public int QueueLanguage
    {
        get
        {
            return queueLanguage_;
        }
        set
        {
            if (queueLanguage_ != value)
            {
                queueLanguage_ = value;
                // The index goes straight into queueLanguageMapper, so it must be below the count
                // of QueueActive languages from the latest rebuild.
                if(queueLanguageMapper[queueLanguage_] != null)
                {
                    int gameLanguageID = queueLanguageMapper[queueLanguage_].Language.id;
                    // A language id of 0 is replaced by the English default before either service
                    // is told.
                    if (gameLanguageID == 0)
                        gameLanguageID = LocalizationService.DEFAULT_LANGUAGE_ENGLISH;

                    // Both the stored user setting and the localization service's queue language
                    // receive the same id, so the two stay in agreement.
                    GlobalServiceLocator.UserService.SetQueueLanguage(gameLanguageID);
                    GlobalServiceLocator.LocalizationService.SetQueueLanguage(gameLanguageID);
                }
            }
        }
    }

    /// <summary>
    /// Takes a language id, not a dropdown index; PopulateUILanguageDropdown does the index-to-id
    /// lookup before it assigns this property.
    /// </summary>
    public int UILanguage
    {
        get
        {
            return uiLanguage_;
        }
        set
        {
            if (uiLanguage_ != value)
            {
                uiLanguage_ = value;
                // Only the user service is told here; unlike QueueLanguage, the localization
                // service is not updated by this setter.
                GlobalServiceLocator.UserService.SetUILanguage(uiLanguage_);
            }
        }
    }

    /// <summary>
    /// Takes the dropdown position 0 to 2 and stores it unchanged as the setting.
    /// </summary>
    public int TutorialBehavior
    {
        get
        {
            return tutorialBehavior_;
        }
        set
        {
            if(tutorialBehavior_ != value)
            {
                tutorialBehavior_ = value;
                GlobalServiceLocator.UserService.SetTutorialBehavior(tutorialBehavior_);
            }
        }
    }

    public bool EnvironmentalEffectsEnabled
    {
        get
        {
            return environmentalEffectsEnabled_;
        }
        set
        {
            if (environmentalEffectsEnabled_ != value)
            {
                environmentalEffectsEnabled_ = value;
                GlobalServiceLocator.UserService.SetEnvironmentalEffectsEnabled(environmentalEffectsEnabled_);
            }
        }
    }

    public bool ToasterEnabled
    {
        get
        {
            return toasterEnabled_;
        }
        set
        {
            if (toasterEnabled_ != value)
            {
                toasterEnabled_ = value;
                GlobalServiceLocator.UserService.SetToasterEnabled(toasterEnabled_);
            }
        }
    }

    public bool BugReportingEnabled
    {
        get
        {
            return bugReportingEnabled_;
        }
        set
        {
            if (bugReportingEnabled_ != value)
            {
                bugReportingEnabled_ = value;
                GlobalServiceLocator.UserService.SetBugReportingEnabled(bugReportingEnabled_);
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine so that nothing below touches GlobalServiceLocator until
    /// WaitForServiceInitialization completes.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        yield return new WaitForServiceInitialization();

        Scene currentScene = GlobalServiceLocator.ApplicationService.CurrentScene;

        // Saved PlayerPrefs are copied into the user settings only on the two login scenes;
        // elsewhere the settings object is used as it stands.
        if (currentScene == Scene.Login || currentScene == Scene.BigLogin)
        {
            UserSettings userSettings = GlobalServiceLocator.UserService.Settings;

            // Each key is read only if it exists, so a missing key keeps whatever the settings
            // object already holds. Booleans are stored as ints, and Convert.ToBoolean turns any
            // nonzero value into true.
            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.MusicMuted.ToString()))
            {
                userSettings.MusicMuted = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.MusicMuted.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.SoundEffectsMuted.ToString()))
            {
                userSettings.SoundEffectsMuted = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.SoundEffectsMuted.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.MusicVolume.ToString()))
            {
                // Volumes are stored as floats and copied without clamping.
                userSettings.MusicVolume = PlayerPrefs.GetFloat(KEY_PREFIX + UserSettings.Type.MusicVolume.ToString());
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.SoundEffectsVolume.ToString()))
            {
                userSettings.SoundEffectsVolume = PlayerPrefs.GetFloat(KEY_PREFIX + UserSettings.Type.SoundEffectsVolume.ToString());
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.PlayerNumbersEnabled.ToString()))
            {
                userSettings.PlayerNumbersEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.PlayerNumbersEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ExtendedPlayerNumbersEnabled.ToString()))
            {
                userSettings.ExtendedPlayerNumbersEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ExtendedPlayerNumbersEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ChatFilterEnabled.ToString()))
            {
                userSettings.ChatFilterEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ChatFilterEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ClassicSkinsOnlyEnabled.ToString()))
            {
                userSettings.ClassicSkinsOnlyEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ClassicSkinsOnlyEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.HidePetsEnabled.ToString()))
            {
                userSettings.HidePetsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.HidePetsEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.DisplaySteamPromoPopup.ToString()))
            {
                userSettings.DisplaySteamPromoPopup = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.DisplaySteamPromoPopup.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.HideCustomizationsEnabled.ToString()))
            {
                userSettings.HideCustomizationsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.HideCustomizationsEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.TutorialBehavior.ToString()))
            {
                // Tutorial behavior is a plain int, copied without conversion or a range check.
                userSettings.TutorialBehavior = (PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.TutorialBehavior.ToString()));
            }

            // The key is built from the enum member name as spelled, EnvironmentalEFfectsEnabled,
            // so renaming that member would change the key and stop existing saved values from
            // loading.
            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.EnvironmentalEFfectsEnabled.ToString()))
            {
                userSettings.EnvironmentalEffectsEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.EnvironmentalEFfectsEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.ToasterEnabled.ToString()))
            {
                userSettings.ToasterEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.ToasterEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.BugReportingEnabled.ToString()))
            {
                userSettings.BugReportingEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.BugReportingEnabled.ToString()));
            }

            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.TutorialBehavior.ToString()))
            {
                userSettings.TutorialBehavior = (PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.TutorialBehavior.ToString()));
            }

            // The saved queue language id is stored, and it is sent to the localization service
            // only when it differs from the current id, so an unchanged language is not reapplied.
            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString()))
            {
                int languageId = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString());
                userSettings.QueueLanguage = languageId;
                if(languageId != GlobalServiceLocator.LocalizationService.GetQueueLanguageId())
                {
                    GlobalServiceLocator.LocalizationService.SetQueueLanguage(languageId);
                }
            }

            // Applies the same pattern to the UI language, through SetUILanguageId.
            if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.UILanguage.ToString()))
            {
                int languageId = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.UILanguage.ToString());
                userSettings.UILanguage = languageId;
                if (languageId != GlobalServiceLocator.LocalizationService.GetUILanguageId())
                {
                    GlobalServiceLocator.LocalizationService.SetUILanguageId(languageId);
                }
            }
        }

        // The widgets are filled after the PlayerPrefs copy so that they show the loaded values.
        RefreshSettings();

        // These toggle handlers only play the click sound; they do not change any setting value.
        MusicEnabledToggle.OnToggleClicked += OnToggleClick;
        SoundEffectsEnabledToggle.OnToggleClicked += OnToggleClick;
        PlayerNumbersEnabledToggle.OnToggleClicked += OnToggleClick;
        ExtendedPlayerNumbersEnabledToggle.OnToggleClicked += OnToggleClick;
        ChatFilterEnabledToggle.OnToggleClicked += OnToggleClick;
        HideCustomizationsEnabledToggle.OnToggleClicked += OnToggleClick;
        ClassicSkinsOnlyEnabledToggle.OnToggleClicked += OnToggleClick;
        HidePetsEnabledToggle.OnToggleClicked += OnToggleClick;
        EnvironmentalEffectsEnabledToggle.OnToggleClicked += OnToggleClick;
        ToasterEnabledToggle.OnToggleClicked += OnToggleClick;
        BugReportingEnabledToggle.OnToggleClicked += OnToggleClick;

        // These service events keep slider locking and the whole panel in step with changes made
        // elsewhere; OnDestroy removes them again.
        GlobalServiceLocator.UserService.OnEffectsMutedSettingChanged += HandleOnEffectsMutedSettingChanged;
        GlobalServiceLocator.UserService.OnMusicMutedSettingChanged += HandleOnMusicMutedSettingChanged;
        GlobalServiceLocator.UserService.OnUserSettingsInformationReceived += HandleOnUserSettingsInformationReceived;
    }

    /// <summary>
    /// Each enable hides the tutorial object, when one is assigned.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (tutorialGO != null)
        {
            tutorialGO.SetActive(false);
        }
    }

    /// <summary>
    /// Saving on disable as well as on destroy means that closing the panel asks the service to
    /// save without waiting for teardown.
    /// </summary>
    protected virtual void OnDisable()
    { 
        GlobalServiceLocator.UserService.SaveSettings();
    }

    /// <summary>
    /// Saves once more, then unsubscribes the three service events so the service keeps no handlers
    /// pointing at a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        GlobalServiceLocator.UserService.SaveSettings();

        GlobalServiceLocator.UserService.OnEffectsMutedSettingChanged -= HandleOnEffectsMutedSettingChanged;
        GlobalServiceLocator.UserService.OnMusicMutedSettingChanged -= HandleOnMusicMutedSettingChanged;
        GlobalServiceLocator.UserService.OnUserSettingsInformationReceived -= HandleOnUserSettingsInformationReceived;
    }

    /// <summary>
    /// Public entry point that rebuilds all three dropdowns and sets the language row visibility
    /// for the current scene; Start does not call it.
    /// </summary>
    public void InitializeDropdowns()
    {
        Scene currentScene = GlobalServiceLocator.ApplicationService.CurrentScene;
        UILanguageGO.SetActive(false);
        queueLanguageGO.SetActive(true);
        // Queue language is offered on the None, login and home scenes. For example, on BigLogin
        // it is shown, while on BigHome during a party or a ranked queue it is hidden.
        bool queueLanguageShow =
            (currentScene == Scene.None ||
                currentScene == Scene.Login ||
                currentScene == Scene.BigLogin ||
                currentScene == Scene.Home ||
                currentScene == Scene.BigHome);
        if (queueLanguageShow)
        {
            if (currentScene == Scene.Home || currentScene == Scene.BigHome)
            {
                if (GlobalServiceLocator.FriendService.InParty)
                    queueLanguageShow = false;

                if (GlobalServiceLocator.LobbyService.IsInRankedQueue)
                    queueLanguageShow = false;
            }
        }
        // Both language dropdowns are rebuilt on each call, even when their rows end up hidden.
        PopulateQueueLanguageDropdown();
        PopulateUILanguageDropdown();
        // The UI language row, switched off at the top of this method, is turned back on only for
        // the login scenes.
        if (currentScene == Scene.Login || currentScene == Scene.BigLogin)
        {
            UILanguageGO.SetActive(true);
        }
        PopulateTutorialBehaviorDropdown();
        // Queue row visibility is applied last, after the row was forced active above while the
        // dropdowns were populated.
        queueLanguageGO.SetActive(queueLanguageShow);
    }

    /// <summary>
    /// Rebuilds the queue dropdown from the QueueActive languages and selects the saved language.
    /// </summary>
    private void PopulateQueueLanguageDropdown()
    {
        // Listeners are removed first and added back at the end, so the programmatic selection
        // below does not run the change handler; the setter is called directly instead.
        queueLanguageDropdown.onValueChanged.RemoveAllListeners();
        queueLanguageDropdown.ClearOptions();
        queueLanguageMapper.Clear();
        IList<GameLanguageData> gameLanguages = GlobalServiceLocator.LocalizationService.GetAllGameLanguageData();
        List<TMP_Dropdown.OptionData> queueOptions = new List<TMP_Dropdown.OptionData>();

        // The counter i counts only the entries that are added, so it matches the option position.
        // With languages A (queue active), B (not) and C (queue active), C gets index 1.
        int i = 0;
        foreach (GameLanguageData gameLanguage in gameLanguages)
        {
            if (gameLanguage.QueueActive)
            {
                TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData(gameLanguage.Text);
                QueueLanguageDropdownMapper mapper = new QueueLanguageDropdownMapper(i, gameLanguage);
                queueLanguageMapper.Add(mapper);
                queueOptions.Add(option);
                ++i;
            }
        }
        queueLanguageDropdown.AddOptions(queueOptions);

        if (GlobalServiceLocator.UserService != null && GlobalServiceLocator.UserService.Settings != null)
        {
            int queueLanguageSelection = GlobalServiceLocator.UserService.Settings.QueueLanguage;
            // Matches by language id. If two entries share an id the last one wins; if none
            // matches, the dropdown keeps its value and QueueLanguage is left unchanged.
            QueueLanguageDropdownMapper selectedOption = queueLanguageMapper.FindLast(f => f.Language.id == queueLanguageSelection);
            if (selectedOption != null)
            {
                queueLanguageDropdown.value = selectedOption.Index;
                // Assigns the index, which the QueueLanguage setter turns back into a language id
                // for both services.
                QueueLanguage = selectedOption.Index;
            }
        }
        // The handler ignores its argument and reads the dropdown's current value instead; both
        // hold the newly chosen index.
        queueLanguageDropdown.onValueChanged.AddListener((int a) => {
            QueueLanguage = queueLanguageDropdown.value;
        }
        );
    }

    /// <summary>
    /// Does the same rebuild for the UI language dropdown, but over languages flagged Active, and
    /// assigns a language id rather than an index to the property.
    /// </summary>
    private void PopulateUILanguageDropdown()
    {
        UILanguageDropdown.onValueChanged.RemoveAllListeners();
        UILanguageDropdown.ClearOptions();
        UILanguageMapper.Clear();
        IList<GameLanguageData> gameLanguages = GlobalServiceLocator.LocalizationService.GetAllGameLanguageData();
        List<TMP_Dropdown.OptionData> UIOptions = new List<TMP_Dropdown.OptionData>();

        int i = 0;
        foreach (GameLanguageData gameLanguage in gameLanguages)
        {
            if (gameLanguage.Active)
            {
                TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData(gameLanguage.Text);
                QueueLanguageDropdownMapper mapper = new QueueLanguageDropdownMapper(i,gameLanguage);
                UILanguageMapper.Add(mapper);
                UIOptions.Add(option);
                ++i;
            }
        }
        UILanguageDropdown.AddOptions(UIOptions);

        if (GlobalServiceLocator.UserService != null && GlobalServiceLocator.UserService.Settings != null)
        {
            int UILanguageSelection = GlobalServiceLocator.UserService.Settings.UILanguage;
            QueueLanguageDropdownMapper selectedOption = UILanguageMapper.FindLast(f => f.Language.id == UILanguageSelection);
            if (selectedOption != null)
            {
                UILanguageDropdown.value = selectedOption.Index;
                // Passes the language id because UILanguage stores ids.
                UILanguage = selectedOption.Language.id;
            }
        }
        UILanguageDropdown.onValueChanged.AddListener((int a) => {
            // Converts the chosen position into its language through UILanguageMapper; the
            // position fits the list because each option and its mapper entry were added together.
            QueueLanguageDropdownMapper val = UILanguageMapper[UILanguageDropdown.value];
            if (val != null)
            {
                UILanguage = val.Language.id;
                Debug.LogFormat("SettingsController: Update UI Language to: {0}", val.Language.id);
            }
            else
            {
                Debug.LogFormat("SettingsController: Could not update UI Language to: {0}", val.Language.id);
            }
        }
        );
    }

    /// <summary>
    /// Builds exactly three options from the localized keys GUI_SETTINGS_SHOW_TIPS_0 to
    /// GUI_SETTINGS_SHOW_TIPS_2; an option's position is the stored tutorial behavior value.
    /// </summary>
    private void PopulateTutorialBehaviorDropdown()
    {
        tutorialBehaviorDropdown.onValueChanged.RemoveAllListeners();
        tutorialBehaviorDropdown.ClearOptions();

        List<TMP_Dropdown.OptionData> behaviorOptions = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < 3; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData(l10n(string.Format("GUI_SETTINGS_SHOW_TIPS_{0}", i)));
            behaviorOptions.Add(option);
        }
        tutorialBehaviorDropdown.AddOptions(behaviorOptions);

        if (GlobalServiceLocator.UserService != null && GlobalServiceLocator.UserService.Settings != null)
        {
            int tutorialBehaviorSelection = GlobalServiceLocator.UserService.Settings.TutorialBehavior;
            // The saved value is used directly as an option index, so it is expected to be 0, 1 or
            // 2.
            if(tutorialBehaviorDropdown.options[tutorialBehaviorSelection] != null)
            {
                tutorialBehaviorDropdown.value = tutorialBehaviorSelection;
                TutorialBehavior = tutorialBehaviorSelection;
            }
        }
        tutorialBehaviorDropdown.onValueChanged.AddListener((int a) => {
            TutorialBehavior = tutorialBehaviorDropdown.value;
        }
        );
    }

    /// <summary>
    /// Shared handler for all eleven toggles subscribed in Start; the clicked toggle argument is
    /// not used.
    /// </summary>
    public void OnToggleClick(ToggleCustomClick toggle)
    {
        PlaySound("Sound/Common/ClickSound");
    }

    /// <summary>
    /// Each link button plays the click sound and then opens the address held in a localization
    /// key, so the target can differ by language.
    /// </summary>
    public void OnViewRolesButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_VIEW_ROLES");
        NavigateToUrl(url);
    }

    public void OnSocialMediaFacebookButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_FACEBOOK");
        NavigateToUrl(url);
    }

    public void OnSocialMediaYouTubeButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_YOUTUBE");
        NavigateToUrl(url);
    }

    public void OnSocialMediaTwitterButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_TWITTER");
        NavigateToUrl(url);
    }

    public void OnSocialMediaSteamButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_STEAM");
        NavigateToUrl(url);
    }

    public void OnHelpButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        string url = l10n("GUI_URL_VIEW_HELP");
        NavigateToUrl(url);
    }

    public void OnReportBugButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");
        string url = string.Empty;

        // Steam builds read a different localized key for the report address.
        if (ApplicationController.ApplicationContext.IsSteamPlatform())
        {
            url = l10n("GUI_URL_STEAM_REPORT_BUG");
        }
        else
        {
            url = l10n("GUI_URL_REPORT_BUG");
        }

        NavigateToUrl(url);
    }

    public void OnClearPlayerPrefsButtonClick()
    {
        PlaySound("Sound/Common/ClickSound");

        // Shows a yes/no question dialog. Only button value 3 clears every PlayerPrefs key,
        // including the ones Start reads, so a later login scene keeps the settings object's own
        // values.
        ShowDialog(l10n("GUI_SETTINGS_CLEAR_PLAYER_PREFS_TITLE"), l10n("GUI_SETTINGS_CLEAR_PLAYER_PREFS_BLURB"), DialogDetails.IconType.QUESTION, DialogDetails.Preset.YES_NO).AutoClose()
            .OnButtonActivated += delegate (int button)
            {
                if (button == 3)
                {
                    PlayerPrefs.DeleteAll();
                }
            };
    }

    /// <summary>
    /// A null or empty localized string opens nothing.
    /// </summary>
    private void NavigateToUrl(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Pushes the stored settings into the widgets only and does not go through the properties
    /// above. Toggles show the inverse of the muted flags, the sliders use normalizedValue so the
    /// stored volume is read as a fraction of each slider's range, and each slider is locked while
    /// its channel is muted.
    /// </summary>
    protected virtual void RefreshSettings()
    {
        MusicEnabledToggle.isOn = !GlobalServiceLocator.UserService.Settings.MusicMuted;
        SoundEffectsEnabledToggle.isOn = !GlobalServiceLocator.UserService.Settings.SoundEffectsMuted;
        MusicVolumeSlider.normalizedValue = GlobalServiceLocator.UserService.Settings.MusicVolume;
        MusicVolumeSlider.interactable = !GlobalServiceLocator.UserService.Settings.MusicMuted;
        SoundEffectsVolumeSlider.normalizedValue = GlobalServiceLocator.UserService.Settings.SoundEffectsVolume;
        SoundEffectsVolumeSlider.interactable = !GlobalServiceLocator.UserService.Settings.SoundEffectsMuted;
        PlayerNumbersEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.PlayerNumbersEnabled;
        ExtendedPlayerNumbersEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.ExtendedPlayerNumbersEnabled;
        ChatFilterEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.ChatFilterEnabled;
        HideCustomizationsEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.HideCustomizationsEnabled;
        ClassicSkinsOnlyEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.ClassicSkinsOnlyEnabled;
        HidePetsEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.HidePetsEnabled;
        EnvironmentalEffectsEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.EnvironmentalEffectsEnabled;
        ToasterEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.ToasterEnabled;
        BugReportingEnabledToggle.isOn = GlobalServiceLocator.UserService.Settings.BugReportingEnabled;
    }

    /// <summary>
    /// Runs a full widget refresh whenever the service reports new settings data.
    /// </summary>
    private void HandleOnUserSettingsInformationReceived()
    {
        RefreshSettings();
    }

    /// <summary>
    /// Only the slider lock follows a mute change; the music toggle itself is not touched here.
    /// </summary>
    private void HandleOnMusicMutedSettingChanged(bool isMuted)
    {
        MusicVolumeSlider.interactable = !isMuted;
    }

    private void HandleOnEffectsMutedSettingChanged(bool isMuted)
    {
        SoundEffectsVolumeSlider.interactable = !isMuted;
    }

    /// <summary>
    /// Pairs a dropdown position with its language data, and serves both language dropdowns.
    /// </summary>
    private class QueueLanguageDropdownMapper
    {
        public int Index;
        public GameLanguageData Language;

        public QueueLanguageDropdownMapper(int index, GameLanguageData language)
        {
            Index = index;
            Language = language;
        }
    }
}
