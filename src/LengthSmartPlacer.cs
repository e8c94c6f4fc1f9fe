/*
 * Offers two ways to pick a LengthPlacer that fits in a remaining length: a random pick among all
 * entries that fit, or the first one that fits in list order.
 */
using UnityEngine;
using Lanretor.Util;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LengthSmartPlacer : SmartPlacer
{
    public Vector3 incrementVector = Vector3.forward;
    public bool implementDecreasing;
    public bool shuffle;
    public List<LengthPlacer> placers;
    
    public LengthPlacer RandomChildBelowLength (float lengthRemaining)
    {
        // Each entry that fits gets weight 1, so all of them are equally weighted.
        WeightedRandomizer<LengthPlacer> randomizer = new WeightedRandomizer<LengthPlacer>();
        
        foreach (LengthPlacer placer in placers)
        {
            if(placer.length <= lengthRemaining)
            {
                randomizer.AddOption(placer, 1);
            }
        }

        return randomizer.GetOne();
    }

    /// <summary>
    /// Returns the first fitting entry in list order, so listing entries longest first makes this
    /// the longest fit; null when nothing fits.
    /// </summary>
    public LengthPlacer MaximumChildBelowLength (float lengthRemaining)
    {
        foreach (LengthPlacer placer in placers)
        {
            if (placer.length <= lengthRemaining)
            {
                return placer;
            }
        }

        return null;
    }
}

[System.Serializable]
public class LengthPlacer
{
    public string prefabKey;
    public float length = 4;
}
