/*
 * Slow-motion effect that sets the global time scale to speedRatio while active and puts it back
 * to 1 when it stops.
 */
using UnityEngine;
using Lanretor.Recycler;
using Common.Audio;

namespace Rowan.Powerups {
    public class SloMoEffect : PowerupEffect {
        public float speedRatio = 0.7f;

        public SloMoEffect() {
            type = PowerupType.SlowMotion;
        }
        public override void StartEffect(Boat boat) {
            base.StartEffect(boat);
            Time.timeScale = speedRatio;
            // Scales the physics step with time: at 0.7 the step is 0.014 s, which is still 50
            // steps per real second.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            AudioManager.Instance.PlaySFX(AudioId.PowerUpTime);
        } //StartEffect

        public override void StopEffect(Boat boat) {
            base.StopEffect(boat);
            Time.timeScale = 1.0f;
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        } //StopEffect

        protected override void Update() {
            base.Update();
        } //Update

    } //SloMoEffect
} //Rowan.Powerups
