/*
 * ExtraLife powerup effect: starting runs the base setup and then plays the life sound; stopping
 * and the countdown are left to PowerupEffect.
 */
using UnityEngine;
using Lanretor.Recycler;
using Common.Audio;

namespace Rowan.Powerups {
    public class ExtraLifeEffect : PowerupEffect {

        /// <summary>
        /// Type is set in the constructor so Type reports ExtraLife for each instance.
        /// </summary>
        public ExtraLifeEffect() {
            type = PowerupType.ExtraLife;
        }
        public override void StartEffect(Boat boat) {
            base.StartEffect(boat);
            AudioManager.Instance.PlaySFX(AudioId.PowerUpLife);
        } //StartEffect

        public override void StopEffect(Boat boat) {
            base.StopEffect(boat);
        } //StopEffect

        protected override void Update() {
            base.Update();
        } //Update

    } //ExtraLifeEffect

} //Rowan.Powerups
