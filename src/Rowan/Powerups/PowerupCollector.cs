/*
 * Defines the coin explosion and coin magnet powerups: each applier, when asked for an effect,
 * adds its effect component to the boat's GameObject and copies its tuned value onto it through
 * LoadComponent, and the effect does the work when started. The explosion grants coins at once and
 * plays a burst particle. The magnet enlarges the boat's coin collector and attaches pooled
 * particles, undoing both in StopEffect. PowerupCollector only holds a boat reference.
 */
using UnityEngine;
using Rowan.Powerups;
using Lanretor.Events;
using Lanretor;
using Lanretor.Util;
using Lanretor.Recycler;
using Common.Audio;

public class PowerupCollector : MonoBehaviour
{
    public Boat boat;
}
namespace Rowan.Powerups {
    public class CoinExplosionApplier : PowerupItem {

        public int explosionValue = 15;

        /// <summary>
        /// Expects a CoinExplosionEffect; any other component makes the as-cast null and the
        /// assignment throw. The icon key is cleared on every explosion effect.
        /// </summary>
        protected override void LoadComponent<T> (T component)
        {
            base.LoadComponent (component);

            CoinExplosionEffect explosionEffect = component as CoinExplosionEffect;
            explosionEffect.coinValue = explosionValue;
            explosionEffect.iconKey = null;
        }                  

        /// <summary>
        /// Adds a fresh effect component to the boat each time, then loads this applier's value
        /// into it.
        /// </summary>
        protected override PowerupEffect CreatePowerupEffect(Boat boat)
        {
            CoinExplosionEffect explosionEffect = boat.gameObject.AddComponent<CoinExplosionEffect>();
            this.LoadComponent (explosionEffect);

            return explosionEffect;
        }
    }


    public class CoinExplosionEffect : PowerupEffect {

        public int coinValue;
        public string trickBurstString = "particle_trick_coinburst";

        public CoinExplosionEffect()
        {
            type = PowerupType.CoinShower;
        }

        public override void StartEffect(Boat boat)
        {
            base.StartEffect (boat);

            // Coins are granted all at once through an event rather than directly.
            EventManager.Instance.TriggerEvent(new GameAddCurrentCoins(coinValue));

            // The burst is taken from the pool by key and placed at the boat root's origin.
            GameObject trickBurstParticle = ObjectRecycler.Instance.Spawn(trickBurstString);
            trickBurstParticle.transform.SetParent(boat.boatRoot);
            trickBurstParticle.transform.localPosition = Vector3.zero;
        }
    }

    public class CoinMagnetApplier : PowerupItem {

        /// <summary>
        /// Applied on all three axes, so 3 is passed as (3, 3, 3) to the collector's
        /// ActivateMagnetPowerup.
        /// </summary>
        public float magnetscale = 3.0f;
        protected override void LoadComponent<T> (T component)
        {
            base.LoadComponent (component);

            CoinMagnetEffect coinMagnetEffect = component as CoinMagnetEffect;
            coinMagnetEffect.magnetScale = magnetscale;
        }                  

        protected override PowerupEffect CreatePowerupEffect(Boat boat)
        {
            CoinMagnetEffect coinMagnetEffect = boat.gameObject.AddComponent<CoinMagnetEffect>();
            this.LoadComponent (coinMagnetEffect);

            return coinMagnetEffect;
        }
    }

    public class CoinMagnetEffect : PowerupEffect {

        const string DEFAULT_EFFECTS_RECYCLABLES_KEY = "CoinMagnetPowerupEffects";

        public CoinCollector collector;
        public float magnetScale;

        ParticleGroup _effects;
        ParticleSystem _magnetEffect;

        /// <summary>
        /// Pool key for the particle group; serialized so each instance can use a key other than
        /// the default.
        /// </summary>
        [SerializeField]
        string _effectsKey = DEFAULT_EFFECTS_RECYCLABLES_KEY;
        public string EffectsKey { get { return _effectsKey;} }

        public CoinMagnetEffect() {
            type = PowerupType.CoinMagnet;
        }

        public override void StartEffect(Boat boat)
        {
            base.StartEffect (boat);

            boat.ActivatePowerupEffect(this);

            // Magnet Coins - Also make bigger from the collider script
            collector = boat.GetComponentInChildren<CoinCollector>();
            // The collector found here is kept because StopEffect needs it to undo the magnet;
            // StopEffect assumes StartEffect set it.
            collector.ActivateMagnetPowerup(new Vector3(magnetScale, magnetScale, magnetScale));

            AudioManager.Instance.PlaySFX(AudioId.PowerUpMagnet);

            // SPAWN OBJECT POOL EFFECT
            GameObject powerupEffect = ObjectRecycler.Instance.Spawn(_effectsKey);
            _effects = powerupEffect.GetComponent<ParticleGroup>();

            // A group with no particles goes back to the pool and _effects is left null, so
            // StopEffect later logs and skips the particle cleanup.
            if (_effects.particles == null || _effects.particles.Length < 1)
            {
                Debug.LogError("Found less than expected particles in the speed boost effect particle system.");
                ObjectRecycler.Instance.Despawn(powerupEffect);
                _effects = null;
                return;
            }

            // Attach the effect to the boat
            _magnetEffect = _effects.particles[0];
            // Only the first particle system moves under the boat; false keeps its local offsets
            // rather than its world position.
            _magnetEffect.transform.SetParent(boat.transform, false);

            _effects.Play();
        }

        public override void StopEffect(Boat boat)
        {
            base.StopEffect (boat);

            boat.DeactivatePowerupEffect(this);
            // Runs before the null check, so the magnet is removed even when the particles were
            // never set up.
            collector.DeactivateMagnetPowerup();

            if (_effects == null)
            {
                Debug.LogError("Unexpectedly wasn't able to find the effects for the speed boost powerup.");
                return;
            }

            _effects.Stop();

            // De-attach the effect to the boat and re-parent to the effect container
            _magnetEffect.transform.SetParent(_effects.transform, false);

            // Return effect to the pool.
            ObjectRecycler.Instance.Despawn(_effects.gameObject);
            _effects = null;
            _magnetEffect = null;
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
