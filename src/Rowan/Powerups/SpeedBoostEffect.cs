/*
 * Speed boost effect. On start it registers with the boat, adds additionalSpeed to the boat's
 * speed, plays a sound and spawns a pooled particle group whose first four systems it spreads over
 * the boat and the main camera. StopEffect undoes each step, hands the systems back to the group
 * and returns the group to the pool.
 */
using UnityEngine;
using Lanretor.Recycler;
using Common.Audio;

namespace Rowan.Powerups {
    public class SpeedBoostEffect : PowerupEffect {
        private const string DEFAULT_EFFECTS_RECYCLABLES_KEY = "SpeedBoostPowerupEffects";

        [SerializeField]
        private string _effectsKey = DEFAULT_EFFECTS_RECYCLABLES_KEY;
        public string EffectsKey {
            get { return _effectsKey; }
        }

        private ParticleGroup _effects;

        private ParticleSystem _whiteSmokeAuraEffect;
        private ParticleSystem _yellowBitsAuraEffect;
        private ParticleSystem _yellowBurstAuraEffect;
        private ParticleSystem _speedLinesEffect;


        public float additionalSpeed = 100.0f;

        public SpeedBoostEffect() {
            type = PowerupType.SpeedBoost;
        }

        public override void StartEffect(Boat boat) {
            base.StartEffect(boat);
            boat.ActivatePowerupEffect(this);

            // StopEffect subtracts the same field, so additionalSpeed must stay unchanged while
            // the effect is active for the boat's speed to return to its old value.
            boat.AdditionalSpeed += this.additionalSpeed;
            AudioManager.Instance.PlaySFX(AudioId.PowerUpBooster);

            GameObject newEffects = ObjectRecycler.Instance.Spawn(_effectsKey);
            _effects = newEffects.GetComponent<ParticleGroup>();
            // Needs at least four systems; any beyond index 3 are left under the group.
            if(_effects.particles == null || _effects.particles.Length < 4) {
                Debug.LogError("Found less than expected particles in the speed boost effect particle system.");
                // The group goes back to the pool at once, and StopEffect takes its missing-effects
                // path.
                ObjectRecycler.Instance.Despawn(newEffects);
                _effects = null;
                return;
            }

            _whiteSmokeAuraEffect = _effects.particles[0];
            _yellowBitsAuraEffect = _effects.particles[1];
            _yellowBurstAuraEffect = _effects.particles[2];
            _speedLinesEffect = _effects.particles[3];

            // worldPositionStays false keeps each system's local offset, so it sits at that offset
            // from the boat.
            _whiteSmokeAuraEffect.transform.SetParent(boat.transform, false);
            _yellowBitsAuraEffect.transform.SetParent(boat.transform, false);
            _yellowBurstAuraEffect.transform.SetParent(boat.transform, false);
            // Speed lines are parented to the camera instead of the boat, so they move with the
            // view.
            _speedLinesEffect.transform.SetParent(Camera.main.transform, false);

            _effects.Play();
        } //StartEffect

        public override void StopEffect(Boat boat) {
            base.StopEffect(boat);
            boat.DeactivatePowerupEffect(this);
            // Speed is taken back before the effects check, so it is restored even when
            // StartEffect bailed out.
            boat.AdditionalSpeed -= this.additionalSpeed;

            if (_effects == null) {
                Debug.LogError("Unexpectedly wasn't able to find the effects for the speed boost powerup.");
                return;
            }

            _effects.Stop();

            // Systems go back under the group before despawn so the pooled object is whole for its
            // next spawn.
            _whiteSmokeAuraEffect.transform.SetParent(_effects.transform, false);
            _yellowBitsAuraEffect.transform.SetParent(_effects.transform, false);
            _yellowBurstAuraEffect.transform.SetParent(_effects.transform, false);
            _speedLinesEffect.transform.SetParent(_effects.transform, false);

            ObjectRecycler.Instance.Despawn(_effects.gameObject);
            _effects = null;
            _whiteSmokeAuraEffect = null;
            _yellowBitsAuraEffect = null;
            _yellowBurstAuraEffect = null;
            _speedLinesEffect = null;




        } //StopEffect

        protected override void Update() {
            base.Update();
        } //Update
    } //SpeedBoostEffect
} //Rowan.Powerups
