using UnityEngine;

namespace Common.Audio
{
    /// <summary>
    /// One sound of an AudioList: its id, clip and base volume.
    /// </summary>
    [System.Serializable]
    public class AudioData
    {
        public AudioId id;
        public AudioClip clip;
        public float volume = 1f;
    }
}
