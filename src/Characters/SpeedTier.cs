using System;
using System.Collections.Generic;

namespace Characters
{
    /// <summary>
    /// The force applied from a minimum speed upwards.
    /// </summary>
    [Serializable]
    public class SpeedTier
    {
        public float minimumSpeed;
        public float speedForce;

        /// <summary>
        /// The tier with the highest minimumSpeed not above the value; the first tier when none is.
        /// </summary>
        public static SpeedTier TierForValue(List<SpeedTier> tiers, float value)
        {
            SpeedTier result = null;
            foreach (SpeedTier tier in tiers)
            {
                if (tier.minimumSpeed <= value && (result == null || tier.minimumSpeed > result.minimumSpeed))
                {
                    result = tier;
                }
            }
            return result ?? tiers[0];
        }
    }
}
