/*
 * Placer that picks its key at random, in proportion to each pair's weight, before placing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Recycler
{
    /// <summary>
    /// A placer that picks its key from list by weight each time it places.
    /// </summary>
    public class WeightedPlacer : RecyclablePlacer
    {
        public List<StringIntPair> list = new List<StringIntPair>();

        public override void Replace()
        {
            int total = 0;
            foreach (StringIntPair pair in list)
            {
                total += pair.weight;
            }
            // With no positive total weight, the current object is returned and nothing is placed.
            if (total <= 0)
            {
                Return();
                return;
            }
            // Example: weights 1 and 3 give a total of 4. Roll 0 picks the first; rolls 1 to 3
            // pass the first and fall below zero at the second.
            int roll = Random.Range(0, total);
            foreach (StringIntPair pair in list)
            {
                roll -= pair.weight;
                if (roll < 0)
                {
                    key = pair.key;
                    break;
                }
            }
            base.Replace();
        }
    }
}
