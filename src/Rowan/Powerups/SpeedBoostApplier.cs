/*
 * Speed boost pickup that adds a SpeedBoostEffect to the boat's GameObject and copies
 * speedBoostValue into it along with duration and iconKey.
 */
using UnityEngine;

namespace Rowan.Powerups
{
    public class SpeedBoostApplier : PowerupItem
    {
        public float speedBoostValue;

        protected override void LoadComponent<T>(T component)
        {
            base.LoadComponent<T>(component);
            // The as cast yields null for other effect types; only CreatePowerupEffect calls this,
            // and it passes a SpeedBoostEffect.
            SpeedBoostEffect speedBoost = component as SpeedBoostEffect;
            speedBoost.additionalSpeed = speedBoostValue;

        } //LoadComponent

        protected override PowerupEffect CreatePowerupEffect(Boat boat)
        {
            SpeedBoostEffect speedBoost = boat.gameObject.AddComponent<SpeedBoostEffect>();
            LoadComponent<SpeedBoostEffect>(speedBoost);
            return speedBoost;
        } //CreatePowerupEffect

    } //SpeedBoostApplier
} //Rowan.Powerups
