using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Plays the music and the sound effects, each on its own source, and mutes either one while
    /// its setting is 0.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        public AudioSource musicSource;
        public AudioSource sfxSource;

        public override void Awake()
        {
            base.Awake();

            if (musicSource == null)
            {
                musicSource = gameObject.AddComponent<AudioSource>();
            }
            if (sfxSource == null)
            {
                sfxSource = gameObject.AddComponent<AudioSource>();
            }

            GameSettings.OnMusicSettingChanged += OnMusicSettingChanged;
            GameSettings.OnSFXSettingChanged += OnSFXSettingChanged;

            // The saved settings apply from the start, not only on their next change.
            OnMusicSettingChanged(Singleton<GameSettings>.Instance.MusicSetting);
            OnSFXSettingChanged(Singleton<GameSettings>.Instance.SFXSetting);
        }

        void OnDestroy()
        {
            GameSettings.OnMusicSettingChanged -= OnMusicSettingChanged;
            GameSettings.OnSFXSettingChanged -= OnSFXSettingChanged;
        }

        void OnMusicSettingChanged(int newValue)
        {
            musicSource.mute = newValue == 0;
        }

        void OnSFXSettingChanged(int newValue)
        {
            sfxSource.mute = newValue == 0;
        }

        /// <summary>
        /// A null clip plays nothing.
        /// </summary>
        public static void PlaySingle(AudioClip clip)
        {
            if (clip != null)
            {
                Instance.sfxSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// Plays one of the given clips, picked at random.
        /// </summary>
        public static void PlayRandomSfx(params AudioClip[] clips)
        {
            if (clips != null && clips.Length > 0)
            {
                PlaySingle(clips[Random.Range(0, clips.Length)]);
            }
        }

        /// <summary>
        /// A clip that is already playing goes on undisturbed.
        /// </summary>
        public void PlayMusic(AudioClip clip, bool loop)
        {
            if (musicSource.clip == clip && musicSource.isPlaying)
            {
                return;
            }
            musicSource.clip = clip;
            musicSource.loop = loop;
            musicSource.Play();
        }
    }
}
