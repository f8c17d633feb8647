/// <summary>
/// The user's settings. The server keeps some of them (SettingsInformationMessage fills those);
/// all of them are also kept on the device in PlayerPrefs, under USER_SETTING_KEY_PREFIX followed
/// by the name of the setting's Type.
/// </summary>
public class UserSettings
{
    public const string USER_SETTING_KEY_PREFIX = "UserSettings.";

    /// <summary>
    /// One value per setting. The first ones are kept by the server, in the order of
    /// SettingsInformationMessage; the others are kept on the device only.
    /// </summary>
    public enum Type
    {
        ChatFilterEnabled = 1,
        MusicMuted = 2,
        SoundEffectsMuted = 3,
        HideCustomizationsEnabled = 4,
        ClassicSkinsOnlyEnabled = 5,
        HidePetsEnabled = 6,
        SoundEffectsVolume = 7,
        MusicVolume = 8,
        QueueLanguage = 9,
        UILanguage = 10,
        TutorialBehavior = 11,
        DisplaySteamPromoPopup = 12,

        // Kept on the device only
        PlayerNumbersEnabled = 13,
        ExtendedPlayerNumbersEnabled = 14,
        EnvironmentalEFfectsEnabled = 15,
        ToasterEnabled = 16,
        BugReportingEnabled = 17,
        VSyncEnabled = 18,
        AntiAliasing = 19,
        AutoexpandEnabled = 20,
        PlayerLogEnabled = 21
    }

    // Audio
    public float MusicVolume = 1f;
    public float SoundEffectsVolume = 1f;
    public bool MusicMuted;
    public bool SoundEffectsMuted;

    // Game display
    public bool PlayerNumbersEnabled = true;
    public bool ExtendedPlayerNumbersEnabled;
    public bool ChatFilterEnabled = true;
    public bool HideCustomizationsEnabled;
    public bool ClassicSkinsOnlyEnabled;
    public bool HidePetsEnabled;
    public bool EnvironmentalEffectsEnabled = true;

    // Languages (ids of the game's languages; 1 is English)
    public int QueueLanguage = 1;
    public int UILanguage = 1;

    // Index of the tips option chosen in the settings menu
    public int TutorialBehavior;

    // Application
    public bool DisplaySteamPromoPopup = true;
    public bool ToasterEnabled = true;
    public bool BugReportingEnabled = true;
    public bool VSyncEnabled = true;
    public int AntiAliasing;
    public bool AutoexpandEnabled;
    public bool PlayerLogEnabled;
}
