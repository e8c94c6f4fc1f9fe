/*
 * Carries the tunable movement, jump, score and chase numbers for one skin, with field defaults
 * that a new instance starts from. Clone makes a deep copy, so one skin's stats can be changed
 * without touching another's.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Characters
{
    [System.Serializable]
    public class SkinStats
    {
        [Header("Acceleration")]
        public List<SpeedTier> speedTiers;
        public List<float> visualSpeedTiers;

        [Header("Shark - Chasing Speed")]
        public float chaseProgress;
        public float currentAttackTime;

        [Header("Rotation")]
        public float groundRotationSpeed = 320f;
        public float airRotationSpeed = 320f;

        [Header("Jump")]
        public float jumpForce = 300f;

        [Header("Boat - Score Scale")]
        public float scoreScale = 1f;

        [Header("Shark - Chaser Attributes")]
        public float initialChaseImmunity = 4f;


        [Header("Shark - Phase Values")]
        public float minimumSpeed = 3.5f;
        public float minimumWarningSpeed = 4f;
        public float timeBelowMinimumDurationTrigger = 1f;


        [Header("Shark - Fall Behind Values")]
        public float fallBehindSpeed = 5f;
        public float fallBehindDurationTrigger = 3f;
        public float chaseDecrement = 0.3f;

        [Header("Shark - Attack Pause")]
        public float attackPause = 5f;

        public SkinStats()
        {
            // Default skin settings
            speedTiers = new List<SpeedTier>();

            // tier 1 no bonus
            SpeedTier zeroTier = new SpeedTier();
            // The default tiers, in list order, are minimum speed 0 with force 400, 2.4 with 375,
            // and 4.2 with 325. Each later tier starts at a higher speed and has a smaller force.
            zeroTier.minimumSpeed = 0;
            zeroTier.speedForce = 400f;
            // tier 2 1 bonus
            SpeedTier oneTier = new SpeedTier();
            oneTier.minimumSpeed = 2.4f;
            oneTier.speedForce = 375f;
            // tier 3 2 bonus
            SpeedTier twoTier = new SpeedTier();
            twoTier.minimumSpeed = 4.2f;
            twoTier.speedForce = 325f;

            speedTiers.Add(zeroTier);
            speedTiers.Add(oneTier);
            speedTiers.Add(twoTier);

            // Three visual thresholds, 3.5, 5 and 6.5, kept separately from the minimumSpeed
            // values in speedTiers.
            visualSpeedTiers = new List<float>() { 3.5f, 5f, 6.5f };
        }

        public SkinStats Clone()
        {
            SkinStats clone = new SkinStats();

            // The new instance starts with the constructor's default tiers, so they are cleared
            // before the source's tiers are copied in; without this the clone would hold both
            // sets.
            clone.speedTiers.Clear();
            foreach (var tier in speedTiers)
            {
                // Each tier is rebuilt from its minimumSpeed and speedForce, so the clone shares
                // no SpeedTier object with the source.
                SpeedTier cloneTier = new SpeedTier();
                cloneTier.minimumSpeed = tier.minimumSpeed;
                cloneTier.speedForce = tier.speedForce;
                clone.speedTiers.Add(cloneTier);
            }

            clone.visualSpeedTiers.Clear();
            foreach (var visualTier in visualSpeedTiers)
            {
                clone.visualSpeedTiers.Add(visualTier);
            }

            // Every scalar field of SkinStats is copied here, including chaseProgress and
            // currentAttackTime.
            clone.groundRotationSpeed = this.groundRotationSpeed;
            clone.airRotationSpeed = this.airRotationSpeed;
            clone.jumpForce = this.jumpForce;
            clone.scoreScale = this.scoreScale;
            clone.initialChaseImmunity = this.initialChaseImmunity;
            clone.minimumSpeed = this.minimumSpeed;
            clone.minimumWarningSpeed = this.minimumWarningSpeed;
            clone.timeBelowMinimumDurationTrigger = this.timeBelowMinimumDurationTrigger;
            clone.fallBehindSpeed = this.fallBehindSpeed;
            clone.fallBehindDurationTrigger = this.fallBehindDurationTrigger;
            clone.chaseProgress = this.chaseProgress;
            clone.chaseDecrement = this.chaseDecrement;
            clone.attackPause = this.attackPause;
            clone.currentAttackTime = this.currentAttackTime;

            return clone;
        }
    }
}
