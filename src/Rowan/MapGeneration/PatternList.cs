/*
 * Looks up an area pattern by key with a linear scan. The first pattern with a matching key wins,
 * and null comes back when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rowan.MapGeneration
{
    [CreateAssetMenu(fileName = "AreaPatternList", menuName = "MapGeneration/AreaPatternList")]
    public class PatternList : ScriptableObject
    {
        public List<AreaPattern> patterns;

        public AreaPattern PatternForKey(string key)
        {
            for(int i = 0; i < patterns.Count; i++)
            {
                if(patterns[i].key == key)
                {
                    return patterns[i];
                }
            }

            return null;
        }
    }
}
