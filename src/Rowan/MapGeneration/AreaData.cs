/*
 * Defines area assets for map generation: each holds weighted slice prefabs, an optional closing
 * tile, a slice count and whether a transition follows. GetRandomSlice builds a fresh weighted
 * randomizer on every call from the slices allowed after the given previous key, so the draw
 * depends only on that key and the weights.
 */
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Util;

namespace Rowan.MapGeneration
{
    [CreateAssetMenu(fileName = "AreaData", menuName = "MapGeneration/AreaData")]
    public class AreaData : ScriptableObject
    {
        public List<AreaSlice> availableSlices;
        public AreaSlice lastTile;

        public bool useTransitionSliceAfter = true;
        public int sliceCount = 1;

        private WeightedRandomizer<AreaSlice> randomizer;

        public bool HasLastTile()
        {
            // A last tile counts only when both the entry and its prefab are assigned.
            return this.lastTile != null && this.lastTile.prefab != null;
        }

        public AreaSlice GetRandomSlice(string key)
        {
            return GetNextSlice(key);
        }

        private AreaSlice GetNextSlice(string lastSliceKey)
        {
            randomizer = new WeightedRandomizer<AreaSlice> ();
            
            foreach(var option in this.availableSlices)
            {
                // A slice is skipped when the previous slice's key is in its impossiblePrevious
                // list or its weight is zero or less; weights 3, 1 and 0 leave only the first two
                // in the draw.
                if(!option.ContainsBlocker(lastSliceKey) && option.spawnWeight > 0)
                {
                    randomizer.AddOption(option, option.spawnWeight);
                }
            }

            AreaSlice result = randomizer.GetOne();
            if(result != null)
                return result;
            else
                return null;
        }

        public void AddSlice (GameObject prefab)
        {
            if(availableSlices == null)
                availableSlices = new List<AreaSlice>();

            var option = new AreaSlice(prefab);
            option.key = prefab.name;
            availableSlices.Add(option);
        }

        public void ClearSlices ()
        {
            this.availableSlices = new List<AreaSlice>();
        }
    }

    [System.Serializable]
    public class AreaSlice
    {
        public string key;
        [SerializeField]
        public List<string> impossiblePrevious;
        public GameObject prefab;
        public int spawnWeight;

        public AreaSlice(GameObject prefab)
        {
            this.prefab = prefab;
            this.spawnWeight = 1;
            // The key mirrors the prefab name; UpdateSliceKey copies the name again when the
            // prefab changes.
            this.key = prefab.name;
        }

        public bool ContainsBlocker (string lastKey)
        {
            return impossiblePrevious.Contains(lastKey);
        }

        public void UpdateSliceKey ()
        {
            this.key = this.prefab.name;
        }
    }
}
