/*
 * Music and effects play on separate AudioSources. Initialize copies their mute and volume from
 * the user settings, and handlers on the settings-changed events keep them in step afterwards.
 * Every request goes through LoadClip, which serves a clip from clips_ when it is there, or else
 * loads it from the asset service, caches it and runs the continuation. A failed load is only
 * logged, and the continuation is then skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Plays the music and the sound effects, on the object tagged "Audio", as the user's
/// settings say: the clips come from the asset service and are kept once loaded.
public class AudioController : MonoBehaviour
{
    public enum AudioChannel
    {
        Music,
        Effect
    }

    public AudioSource MusicSource;
    public AudioSource EffectsSource;

    private readonly Dictionary<string, AudioClip> clips_ = new Dictionary<string, AudioClip>();
    private string currentMusic_;

    public bool MusicMuted { get { return MusicSource.mute; } }
    public bool EffectsMuted { get { return EffectsSource.mute; } }

    public IEnumerator Initialize()
    {
        yield return new WaitForServiceInitialization();
        IUserService userService = GlobalServiceLocator.UserService;
        MusicSource.mute = userService.Settings.MusicMuted;
        EffectsSource.mute = userService.Settings.SoundEffectsMuted;
        MusicSource.volume = userService.Settings.MusicVolume;
        EffectsSource.volume = userService.Settings.SoundEffectsVolume;
        userService.OnMusicMutedSettingChanged += (muted) => MusicSource.mute = muted;
        userService.OnEffectsMutedSettingChanged += (muted) => EffectsSource.mute = muted;
        userService.OnMusicVolumeSettingChanged += (volume) => MusicSource.volume = volume;
        userService.OnEffectsVolumeSettingChanged += (volume) => EffectsSource.volume = volume;
    }

    public void CacheSound(string sound)
    {
        LoadClip(sound, null);
    }

    public void PlaySoundEffect(string sound)
    {
        LoadClip(sound, (clip) => EffectsSource.PlayOneShot(clip));
    }

    public void StopEffects()
    {
        EffectsSource.Stop();
    }

    public void PlayMusic(string sound, bool loop, AudioChannel channel)
    {
        AudioSource source = channel == AudioChannel.Music ? MusicSource : EffectsSource;
        if (channel == AudioChannel.Music)
        {
            // currentMusic_ is set before the asynchronous load. If another track is requested or
            // StopMusic runs in the meantime, the check below drops the stale clip instead of
            // playing it.
            currentMusic_ = sound;
        }
        LoadClip(sound, (clip) =>
        {
            // The effects channel has no such check: the clip replaces EffectsSource.clip and
            // plays whenever it arrives.
            if (channel == AudioChannel.Music && currentMusic_ != sound)
            {
                return;
            }
            source.clip = clip;
            source.loop = loop;
            source.Play();
        });
    }

    public void StopMusic(string sound)
    {
        // A null name stops whatever music is playing; any other name stops the music only if it
        // is the current track.
        if (sound == null || sound == currentMusic_)
        {
            MusicSource.Stop();
            currentMusic_ = null;
        }
    }

    public bool IsMusicPlaying(string sound)
    {
        // While a requested track is still loading this returns false, because the source is not
        // yet playing it.
        return MusicSource.isPlaying && currentMusic_ == sound;
    }

    private void LoadClip(string sound, System.Action<AudioClip> then)
    {
        AudioClip cached;
        if (clips_.TryGetValue(sound, out cached))
        {
            if (then != null)
            {
                then(cached);
            }
            return;
        }
        GlobalServiceLocator.AssetService.GetAudioClip(sound, this).Then((clip) =>
        {
            clips_[sound] = clip;
            if (then != null)
            {
                then(clip);
            }
        }).Catch((e) => Debug.LogWarningFormat("Unable to load sound {0}: {1}", sound, e.Message));
    }
}
