// Stand-in for UnityEngine's audio module: AudioSource and AudioClip keep their values and play nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;

        /// <summary>True from Play until Stop (a clip never ends on its own here).</summary>
        public bool isPlaying { get; private set; }

        /// <summary>The clip last given to PlayOneShot, for checks.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { lastOneShot = oneShot; }
    }
}
