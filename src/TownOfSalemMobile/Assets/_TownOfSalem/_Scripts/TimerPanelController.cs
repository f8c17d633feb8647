/*
 * Shows the current game phase and countdown, and holds the mute toggles for music and sound
 * effects. SetPhase swaps the phase icon and text colours, and SetTime hands one value to both the
 * bar timer and the text timer. A mute button flips the matching property, whose setter writes the
 * new value through UserService and saves it. Changes to these settings arrive as UserService
 * events that redraw the mute icons. Start subscribes to those events and OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class TimerPanelController : UIController
{
    public PhaseIconDictionary PhaseIcons;

    public Image CurrentPhaseIcon;

    public ProgressTimer ProgressTimer;

    public TextMeshProUGUI TimerLabel;

    public TextMeshProUGUI DayLabel;

    public TextTimer TextTimer;

    public Color DayTimeTextColor;
    public Color NightTimeTextColor;

    [Header("Sound")]
    public Button MuteEffectButton;

    public Button MuteMusicButton;

    public GameObject MuteEffectsImageGO;
    public GameObject MuteMusicImageGO;

    public bool MusicMuted
    {
        get
        {
            // Reports muted when there is no AudioController, so a click in that state asks to
            // unmute, and the setter then ignores the request.
            return AudioController == null || AudioController.MusicMuted;
        }
        set
        {
            // Writes and saves only on a real change, so assigning the current state, as the
            // setting handlers may do, causes no extra save.
            if (AudioController != null && AudioController.MusicMuted != value)
            {
                GlobalServiceLocator.UserService.SetMusicMuted(value);
                GlobalServiceLocator.UserService.SaveSettings();
            }
        }
    }

    public bool SoundEffectsMuted
    {
        get
        {
            return AudioController == null || AudioController.EffectsMuted;
        }
        set
        {
            if (AudioController.EffectsMuted != value)
            {
                GlobalServiceLocator.UserService.SetSoundEffectsMuted(value);
                GlobalServiceLocator.UserService.SaveSettings();
            }
        }
    }

    protected virtual void Start()
    {
        RefreshUI();

        // Starts in daytime colours until the first SetPhase call.
        DayLabel.color = DayTimeTextColor;
        TimerLabel.color = DayTimeTextColor;

        GlobalServiceLocator.UserService.OnEffectsMutedSettingChanged += HandleOnEffectsMutedSettingChanged;
        GlobalServiceLocator.UserService.OnMusicMutedSettingChanged += HandleOnMusicMutedSettingChanged;

        GlobalServiceLocator.UserService.OnMusicVolumeSettingChanged += HandleOnMusicVolumeSettingChanged;
        GlobalServiceLocator.UserService.OnEffectsVolumeSettingChanged += HandleOnEffectsVolumeSettingsChanged;
    }

    private void OnDestroy()
    {
        GlobalServiceLocator.UserService.OnEffectsMutedSettingChanged -= HandleOnEffectsMutedSettingChanged;
        GlobalServiceLocator.UserService.OnMusicMutedSettingChanged -= HandleOnMusicMutedSettingChanged;

        GlobalServiceLocator.UserService.OnMusicVolumeSettingChanged -= HandleOnMusicVolumeSettingChanged;
        GlobalServiceLocator.UserService.OnEffectsVolumeSettingChanged -= HandleOnEffectsVolumeSettingsChanged;
    }

    public virtual void SetPhase(GameState.Phase phase)
    {
        // A phase missing from PhaseIcons leaves the icon and colours as they were; otherwise
        // Night gets the night colour and every other phase gets the day colour.
        if (PhaseIcons.ContainsKey(phase))
        {
            CurrentPhaseIcon.sprite = PhaseIcons[phase];

            if (phase == GameState.Phase.Night)
            {
                DayLabel.color = NightTimeTextColor;
                TimerLabel.color = NightTimeTextColor;
            }
            else
            {
                DayLabel.color = DayTimeTextColor;
                TimerLabel.color = DayTimeTextColor;
            }
        }
    }

    public void SetTime(float time)
    {
        ProgressTimer.Seconds = time;
        TextTimer.Seconds = time;
    }

    public void HandleClickMuteEffectsButton()
    {
        PlaySound("Sound/Common/ClickSound");
        SoundEffectsMuted = !SoundEffectsMuted;
    }

    public void HandleClickMuteMusicButton()
    {
        PlaySound("Sound/Common/ClickSound");
        MusicMuted = !MusicMuted;
    }

    private void HandleOnEffectsMutedSettingChanged(bool isMuted)
    {
        SoundEffectsMuted = isMuted;
        RefreshEffectsUI(isMuted);
    }

    private void HandleOnMusicMutedSettingChanged(bool isMuted)
    {
        MusicMuted = isMuted;
        RefreshMusicUI(isMuted);
    }

    private void HandleOnMusicVolumeSettingChanged(float volume)
    {
        // Any music volume change counts as unmuting, so moving the slider clears the mute and
        // hides its icon.
        MusicMuted = false;
        RefreshMusicUI(false);
    }

    private void HandleOnEffectsVolumeSettingsChanged(float volume)
    {
        // Same rule as for music: a volume change unmutes the effects.
        SoundEffectsMuted = false;
        RefreshEffectsUI(false);
    }

    protected void RefreshUI()
    {
        // Reads AudioController directly, so it must exist when Start runs.
        RefreshMusicUI(AudioController.MusicMuted);
        RefreshEffectsUI(AudioController.EffectsMuted);
    }

    protected virtual void RefreshMusicUI(bool isMuted)
    {
        // The image marks the muted state: it is active only while muted.
        MuteMusicImageGO.SetActive(isMuted);
    }

    protected virtual void RefreshEffectsUI(bool isMuted)
    {
        MuteEffectsImageGO.SetActive(isMuted);
    }
}
