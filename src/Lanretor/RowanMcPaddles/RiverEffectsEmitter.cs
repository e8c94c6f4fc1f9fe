/*
 * Spawns pooled particle effects for contact with the water. Paddle splashes use one system per
 * splasher that is moved and replayed. Impact splashes are one-shot and despawned after their
 * duration. Bubbles and ripples track an object along the surface until they are stopped. Follow
 * effects live in two dictionaries that share one key, identifier plus suffix: one holds the
 * ParticleSystem and the other the Task that moves it. Every start and stop updates both
 * dictionaries together. Start creates the dictionaries, so it must run before any public method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Common.Audio;
using Lanretor.Util;
using Lanretor.Recycler;

namespace Lanretor.RowanMcPaddles
{
    public class RiverEffectsEmitter :
        Lanretor.Util.BaseBehaviour
    {
        #region Constants
        const float EFFECT_INTERVAL = 0.1f;
        #endregion

        #region Inspector Fields
        /// <summary>
        /// Fixed world height for impact splashes; the caller's Y is discarded.
        /// </summary>
        public float impactSplashYPosition;
        public string impactSplashEffectKey = "ForestWaterSplashEffect";

        public string bubblesEffectKey = "ForestWaterBubblesEffect";
        public string ripplesEffectKey = "ForestWaterRipplesEffect";

        public string paddleSplashEffectKey = "PaddleSplashSmallEffect";

        /// <summary>
        /// Fixed world height for paddle splashes; X and Z come from the paddle.
        /// </summary>
        public float paddleSplashYPosition = 0.1f;
        /// <summary>
        /// Surface height passed to both the bubble follower and the ripple follower.
        /// </summary>
        public float ripplesSurfaceYPosition = 0.1f;
        #endregion

        #region Member Variables
        /// <summary>
        /// One pooled system per splashing object, spawned on first use and reused afterwards.
        /// </summary>
        Dictionary<GameObject, ParticleSystem> _activePaddleSplashEffects;
        /// <summary>
        /// Systems to stop and despawn, keyed the same way as _activeFollowTasks.
        /// </summary>
        Dictionary<string, ParticleSystem> _activeFollowEffects;
        /// <summary>
        /// Keyed by identifier plus "_bubbles" or "_ripples"; starting again with the same
        /// identifier first stops the earlier effect.
        /// </summary>
        Dictionary<string, Lanretor.Util.Task> _activeFollowTasks;

        Collider _collider;
        #endregion

        private void Start()
        {
            _activePaddleSplashEffects = new Dictionary<GameObject, ParticleSystem>();
            _activeFollowEffects = new Dictionary<string, ParticleSystem>();
            _activeFollowTasks = new Dictionary<string, Util.Task>();

            _collider = GetComponent<Collider>();
            this.gameObject.layer = 25;
        }

        #region Public Methods
        public void EmitPaddleSplashEffect(GameObject splasher, Vector3 position)
        {
            ParticleSystem splash;

            var splashPosition = position;
            splashPosition.y = paddleSplashYPosition;

            if (!_activePaddleSplashEffects.TryGetValue(splasher, out splash))
            {
                var splashObject = ObjectRecycler.Instance.Spawn(paddleSplashEffectKey);
                splash = splashObject.GetComponent<ParticleSystem>();
                _activePaddleSplashEffects.Add(splasher, splash);
            }

            // Because each splasher reuses one system, repeated strokes from the same paddle move
            // it instead of spawning more objects.
            splash.transform.position = splashPosition;
            splash.Play();
        }

        public void EmitImpactSplashEffect(GameObject splasher, Vector3 position, bool playAudio)
        {
            var splashObject = ObjectRecycler.Instance.Spawn(impactSplashEffectKey);
            var splash = splashObject.GetComponent<ParticleSystem>();
            var splashPosition = position;
            splashPosition.y = impactSplashYPosition;
            splash.transform.position = splashPosition;
            splash.Play();

            // Despawns after the main module's duration; for example, a system with a 2 s duration
            // returns to the recycler 2 s after Play, in scaled time.
            ScheduleTask(DecomissionParticleSystem(splash, splash.main.duration));

            if (playAudio)
                AudioManager.Instance.PlaySFX(AudioId.WaterSplash);
        }

        IEnumerator DecomissionParticleSystem(ParticleSystem system, float duration)
        {
            yield return new WaitForSeconds(duration);
            system.Stop();
            system.transform.parent = null;
            DespawnEffect(system.gameObject);
        }

        GameObject SpawnEffect(string effectKey)
        {
            return ObjectRecycler.Instance.Spawn(effectKey);
        }

        void DespawnEffect(GameObject effectObject)
        {
            ObjectRecycler.Instance.Despawn(effectObject);
        }

        public void StartEmittingUnderwaterEffects(GameObject sourceObject, string identifier)
        {
            StartEmittingBubbleEffects(sourceObject, identifier);
            StartEmittingRippleEffects(sourceObject, identifier);
        }

        public void StopEmittingUnderwaterEffects(string identifier)
        {
            StopEmittingBubbleEffects(identifier);
            StopEmittingRippleEffects(identifier);
        }

        public void StartEmittingBubbleEffects(GameObject sourceObject, string identifier)
        {
            var uniqueIdentifierKey = identifier + "_bubbles";
            // Stopping first removes any earlier entry under the same key, so the Dictionary.Add
            // calls below don't throw when an identifier is started twice.
            StopEmittingBubbleEffects(identifier);
            var bubbleEffectObject = ObjectRecycler.Instance.Spawn(bubblesEffectKey);
            var bubbleEffects = bubbleEffectObject.GetComponent<ParticleSystem>();

            _activeFollowEffects.Add(uniqueIdentifierKey, bubbleEffects);
            
            // Each frame the task moves the bubbles to the source's X and Z at surface height.
            var task = ScheduleTask(FollowObjectOnSurfaceRoutine(bubbleEffectObject, sourceObject, ripplesSurfaceYPosition));
            _activeFollowTasks.Add(uniqueIdentifierKey, task);

            bubbleEffects.Play();
        }

        public void StartEmittingRippleEffects(GameObject sourceObject, string identifier)
        {
            var uniqueIdentifierKey = identifier + "_ripples";
            // Clears any earlier ripples for this identifier so the Add calls below find a free
            // key.
            StopEmittingRippleEffects(identifier);
            var rippleEffectObject = ObjectRecycler.Instance.Spawn(ripplesEffectKey);
            var rippleEffects = rippleEffectObject.GetComponent<ParticleSystem>();

            _activeFollowEffects.Add(uniqueIdentifierKey, rippleEffects);
            
            var task = ScheduleTask(FollowObjectOnSurfaceRoutine(rippleEffectObject, sourceObject, ripplesSurfaceYPosition));
            _activeFollowTasks.Add(uniqueIdentifierKey, task);

            rippleEffects.Play();
        }

        public void StopEmittingBubbleEffects(string identifier)
        {
            var uniqueIdentifierKey = identifier + "_bubbles";
            Lanretor.Util.Task task;

            // Each dictionary is checked on its own, so stopping an identifier with nothing
            // running does nothing.
            if (_activeFollowTasks.TryGetValue(uniqueIdentifierKey, out task))
            {
                task.Stop();
                _activeFollowTasks.Remove(uniqueIdentifierKey);
            }

            ParticleSystem emission;
            if (_activeFollowEffects.TryGetValue(uniqueIdentifierKey, out emission))
            {
                // Stopped, despawned and removed, which frees the key for the next start.
                emission.Stop();
                ObjectRecycler.Instance.Despawn(emission.gameObject);
                _activeFollowEffects.Remove(uniqueIdentifierKey);
            }
        }

        public void StopEmittingRippleEffects(string identifier)
        {
            var uniqueIdentifierKey = identifier + "_ripples";
            Lanretor.Util.Task task;

            if (_activeFollowTasks.TryGetValue(uniqueIdentifierKey, out task))
            {
                task.Stop();
                _activeFollowTasks.Remove(uniqueIdentifierKey);
            }

            ParticleSystem emission;
            if (_activeFollowEffects.TryGetValue(uniqueIdentifierKey, out emission))
            {
                emission.Stop();
                ObjectRecycler.Instance.Despawn(emission.gameObject);
                _activeFollowEffects.Remove(uniqueIdentifierKey);
            }
        }
        #endregion

        #region Helper Methods
        IEnumerator FollowObjectOnSurfaceRoutine(GameObject follower, GameObject followed, float surfaceHeight)
        {
            // Loops until its Task is stopped; nothing else ends it.
            while (true)
            {
                FollowObjectOnSurface(follower, followed, surfaceHeight);
                yield return null;
            }
        }

        /// <summary>
        /// For example, a followed object at (3, -1.2, 7) with surfaceHeight 0.1 puts the follower
        /// at (3, 0.1, 7).
        /// </summary>
        void FollowObjectOnSurface(GameObject follower, GameObject followed, float surfaceHeight)
        {
            var followedPos = followed.transform.position;
            followedPos.y = surfaceHeight;
            follower.transform.position = followedPos;
        }
        #endregion
    }
}
