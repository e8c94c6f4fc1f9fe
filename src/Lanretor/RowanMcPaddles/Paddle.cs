/*
 * Plays a paddle splash through the river effects emitter whenever this paddle's trigger is
 * entered or left, depending on its splash timing, but only while the paddle is bound to a boat.
 * Start binds to the serialized boat or, failing that, to the nearest Boat among the parents. The
 * boat's Died event unbinds it. The first collider found carrying a RiverEffectsEmitter is cached
 * and then used for every later splash.
 */
using UnityEngine;
using Common.Audio;
using Lanretor.Util;

namespace Lanretor.RowanMcPaddles
{
    public class Paddle :
        BaseBehaviour
    {
        #region Member Variables
        /// <summary>
        /// Boat whose Died event this paddle listens to; if left empty, Start searches the parents
        /// for one.
        /// </summary>
        [SerializeField] Boat _boat;
        [SerializeField] bool _isAttached;

        BoxCollider _collider;
        [SerializeField] PaddleSplashTiming _splashTiming;

        RiverEffectsEmitter _emitter;
        bool _isInitialized;
        #endregion

        #region Getters/Setters
        public bool IsAttached { get { return _isAttached; } set { _isAttached = value; } }
        #endregion

        private void Start()
        {
            if (_boat == null)
            {
                _isAttached = false;
                var boat = GetComponentInParent<Boat>();
                SetBoat(boat);
            }
            else
            {
                SetBoat(_boat);
            }

            _collider = GetComponent<BoxCollider>();
            this.gameObject.layer = 26;
        }

        private void SetBoat(Boat boat)
        {
            // Unsubscribing before subscribing means Start's call with the same boat still leaves
            // exactly one handler registered.
            if (_boat != null)
                _boat.Died -= BoatDiedEventHandler;

            if (boat != null)
            {
                _boat = boat;
                _boat.Died += BoatDiedEventHandler;
                _isAttached = true;
            }
            else
            {
                // The old boat reference is kept but no longer listened to; only the attached flag
                // changes.
                _isAttached = false;
            }
        }

        private void BoatDiedEventHandler(object sender)
        {
            // Ignores a Died event from any boat other than the bound one.
            if (_boat == (Boat)sender)
            {
                SetBoat(null);
            }
        }

        public virtual void OnTriggerEnter(Collider collider)
        {
            if (_splashTiming != PaddleSplashTiming.OnEnter)
                return;

            if (!_isAttached)
                return;

            // The emitter is found lazily: colliders without one are ignored until one turns up,
            // and after that the lookup is skipped for every trigger.
            if (_isInitialized == false)
            {
                _emitter = collider.GetComponent<RiverEffectsEmitter>();
                if (_emitter != null)
                {
                    _isInitialized = true;
                }
                else
                {
                    return;
                }
            }

            // The splash point is the spot on this paddle's box nearest the other collider's
            // origin; the emitter then replaces its height.
            var boundsPosition = _collider.ClosestPointOnBounds(collider.transform.position);

            _emitter.EmitPaddleSplashEffect(this.gameObject, boundsPosition);
            return;
        }

        /// <summary>
        /// Mirrors OnTriggerEnter for the exit timing; because _splashTiming holds a single value,
        /// at most one of the two handlers acts.
        /// </summary>
        public virtual void OnTriggerExit(Collider collider)
        {
            if (_splashTiming != PaddleSplashTiming.OnExit)
                return;

            if(!_isAttached)
                return;

            if (_isInitialized == false)
            {
                _emitter = collider.GetComponent<RiverEffectsEmitter>();
                if (_emitter != null)
                {
                    _isInitialized = true;
                }
                else
                {
                    return;
                }
            }

            var boundsPosition = _collider.ClosestPointOnBounds(collider.transform.position);

            _emitter.EmitPaddleSplashEffect(this.gameObject, boundsPosition);
        }
    }
}
