/*
 * Orders the areas of one map pattern: indices below fixedData.Count return those areas in order,
 * and later indices pick from randomData.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rowan.MapGeneration
{
    [CreateAssetMenu(fileName = "AreaPattern", menuName = "MapGeneration/AreaPattern")]
    public class AreaPattern : ScriptableObject
    {
        public string key;
        public AreaData transition;
        public List<AreaData> fixedData;
        public List<AreaData> randomData;

        public AreaData AreaDataForIndex (int index)
        {
            if(index < fixedData.Count)
            {
                return fixedData[index];
            }
            else
            {
                // The int overload excludes Count, so every entry can be picked.
                return randomData[Random.Range(0, randomData.Count)];
            }
        }
    }
}
