// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip, silent. A source plays in
// real time until its clip's length has passed (for ever while looping).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;

        bool playing;
        float startedAt;

        /// <summary>Clips given to PlayOneShot, in order (not Unity API; for the host).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (loop || clip == null || clip.length <= 0f) return clip != null;
                return Time.realtimeSinceStartup - startedAt < clip.length;
            }
        }

        public void Play()
        {
            playing = true;
            startedAt = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) oneShots.Add(clip);
        }
    }
}
