/*
 * LoadLocalPromise must run first: it fills the id-to-sound lookup that every play call goes
 * through, and until then Clip finds nothing. LoadOnlinePromise then copies the saved switches and
 * volumes from PlayerDataManager and pushes them onto the sources through ApplyVolumes, which the
 * toggles also call. SaveAudioSettings is the only path back into the save. Music goes through
 * PlayBGM, which remembers the current track and the caller's volume scale and hands the ramp to
 * one FadeIn coroutine at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Util;
using uPromise;

namespace Common.Audio
{
    /// <summary>
    /// Plays the game's sounds from its AudioList: one-shot SFX, one long SFX, background music by
    /// game state (title, in game, paused, dead, high score) and the river ambience while in game.
    /// BGM and SFX switches and volumes are kept in the save through PlayerDataManager.
    /// </summary>
    public class AudioManager : SingletonBehaviour<AudioManager>
    {
        public AudioList audioList;
        public AudioSource bgmSource;
        public AudioSource sfxSource;
        public AudioSource longSfxSource;
        public AudioSource ambienceSource;
        /// <summary>
        /// The boot scene's listener; the game scene's camera brings its own.
        /// </summary>
        public AudioListener systemListener;

        /// <summary>
        /// The switches mute the sources. The volumes are multipliers, and sfxVolume is applied
        /// only when a sound starts, so a change does not reach sounds already playing.
        /// </summary>
        public bool bgmOn = true;
        public bool sfxOn = true;
        public float bgmVolume = 1f;
        public float sfxVolume = 1f;

        /// <summary>
        /// Filled by LoadLocalPromise; when the list has a duplicate id, the later entry wins.
        /// </summary>
        readonly Dictionary<AudioId, AudioData> _sounds = new Dictionary<AudioId, AudioData>();
        AudioId _currentBGM = AudioId.None;
        /// <summary>
        /// The volume scale passed to the last PlayBGM; ApplyVolumes and FadeIn multiply it by
        /// bgmVolume.
        /// </summary>
        float _bgmTargetVolume = 1f;
        /// <summary>
        /// The running fade, or null once it ends; kept so PlayBGM can stop it before starting
        /// another, leaving one coroutine writing the volume.
        /// </summary>
        Coroutine _fade;

        public Promise LoadLocalPromise()
        {
            _sounds.Clear();
            if (audioList != null)
            {
                foreach (AudioData data in audioList.List)
                {
                    _sounds[data.id] = data;
                }
            }
            return Resolved();
        }

        /// <summary>
        /// Takes the player's saved audio settings once the save is loaded.
        /// </summary>
        public Promise LoadOnlinePromise()
        {
            PlayerDataManager data = SingletonBehaviour<PlayerDataManager>.Instance;
            bgmOn = data.IsBGMOn();
            sfxOn = data.IsSFXOn();
            bgmVolume = data.GetBGMVolume();
            sfxVolume = data.GetSFXVolume();
            ApplyVolumes();
            return Resolved();
        }

        /// <summary>
        /// An already resolved promise, so these loaders fit a promise chain though they finish at
        /// once.
        /// </summary>
        static Promise Resolved()
        {
            Deferred deferred = new Deferred();
            deferred.Resolve();
            return deferred.Promise;
        }

        public void SetGameListener()
        {
            systemListener.enabled = false;
        }

        public void SetSystemListener()
        {
            systemListener.enabled = true;
        }

        /// <summary>
        /// The change takes effect at once but is not saved until SaveAudioSettings.
        /// </summary>
        public void ToggleBGM(bool isOn)
        {
            bgmOn = isOn;
            ApplyVolumes();
        }

        public void ToggleSFX(bool isOn)
        {
            sfxOn = isOn;
            ApplyVolumes();
        }

        public void SaveAudioSettings()
        {
            SingletonBehaviour<PlayerDataManager>.Instance.SetAudioSettings(bgmVolume, sfxVolume, bgmOn, sfxOn);
        }

        /// <summary>
        /// Ambience and both SFX sources follow the SFX switch. Only the music volume is set here;
        /// the SFX volumes are set as each sound starts.
        /// </summary>
        void ApplyVolumes()
        {
            bgmSource.mute = !bgmOn;
            ambienceSource.mute = !sfxOn;
            sfxSource.mute = !sfxOn;
            longSfxSource.mute = !sfxOn;
            bgmSource.volume = _bgmTargetVolume * bgmVolume;
        }

        /// <summary>
        /// An unknown id gives a null clip and a neutral volume of 1.
        /// </summary>
        AudioClip Clip(AudioId id, out float volume)
        {
            AudioData data;
            if (_sounds.TryGetValue(id, out data))
            {
                volume = data.volume;
                return data.clip;
            }
            volume = 1f;
            return null;
        }

        public void PlaySFX(AudioId id)
        {
            float volume;
            AudioClip clip = Clip(id, out volume);
            // Checks the switch as well as the mute, so nothing is started while SFX is off.
            if (clip != null && sfxOn)
            {
                sfxSource.PlayOneShot(clip, volume * sfxVolume);
            }
        }

        public void PlayLongSFX(AudioId id, bool loop)
        {
            float volume;
            longSfxSource.clip = Clip(id, out volume);
            longSfxSource.loop = loop;
            longSfxSource.volume = volume * sfxVolume;
            longSfxSource.Play();
        }

        public void StopLongSFX()
        {
            longSfxSource.Stop();
        }

        /// <summary>
        /// The river ambience plays only while in game.
        /// </summary>
        public void ToggleInGame(bool inGame)
        {
            if (inGame)
            {
                float volume;
                ambienceSource.clip = Clip(AudioId.RiverAmbience, out volume);
                ambienceSource.loop = true;
                ambienceSource.Play();
            }
            else
            {
                ambienceSource.Stop();
            }
        }

        public void PlayTitleBGM(float fade)
        {
            PlayBGM(AudioId.TitleBGM, fade, false, 1f);
        }

        public void PlayInGameBGM(float fade, bool restart, float volume)
        {
            PlayBGM(AudioId.InGameBGM, fade, restart, volume);
        }

        public void PlayPausedBGM()
        {
            PlayBGM(AudioId.PausedBGM, 0f, false, 1f);
        }

        public void PlayDeadBGM(float fade)
        {
            PlayBGM(AudioId.DeadBGM, fade, true, 1f);
        }

        public void PlayHighScoreBGM()
        {
            PlayBGM(AudioId.HighScoreBGM, 0f, true, 1f);
        }

        /// <summary>
        /// Switches the music, fading it in over fade seconds of real time; the same music goes on
        /// playing unless restart is set.
        /// </summary>
        void PlayBGM(AudioId id, float fade, bool restart, float volume)
        {
            // Stored even when the track does not change, so a call can just retarget the volume.
            _bgmTargetVolume = volume;
            if (id != _currentBGM || restart)
            {
                float clipVolume;
                _currentBGM = id;
                bgmSource.clip = Clip(id, out clipVolume);
                bgmSource.loop = true;
                bgmSource.Play();
            }
            // The fade restarts even when the track goes on, so a positive fade brings the volume
            // back up from zero.
            if (_fade != null)
            {
                StopCoroutine(_fade);
            }
            _fade = StartCoroutine(FadeIn(fade));
        }

        IEnumerator FadeIn(float duration)
        {
            // Unscaled time keeps the ramp moving while the game is paused. For a duration of 2,
            // after one second the volume is half of _bgmTargetVolume * bgmVolume. A duration of 0
            // skips the loop and sets full volume at once.
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                bgmSource.volume = _bgmTargetVolume * bgmVolume * t / duration;
                yield return null;
            }
            bgmSource.volume = _bgmTargetVolume * bgmVolume;
            _fade = null;
        }
    }
}
