/*
 * Asset that holds a list of AudioData, kept hidden in the default inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.Audio {
    [CreateAssetMenu(fileName = "AudioList", menuName = "Audio/AudioList", order = 1)]
    public class AudioList : ScriptableObject {
        [HideInInspector]
        public List<AudioData> List;
    }
}
