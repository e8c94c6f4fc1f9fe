/*
 * Turns a ragdoll's first contact with the river into one impact splash plus bubbles and ripples
 * that follow it, acting only while flailing, meaning while no living boat is bound. At Start each
 * part subscribes to the Splashed and Submerged events of every other RagdollBodyPart under its
 * root and among its parents. Once one part splashes, the shared flags therefore stop every other
 * part from splashing again. Underwater effects are anchored to the part with the highest region
 * value and keyed by the boat's name, so a later exit stops the same effects that entry started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.RowanMcPaddles
{
    public class RagdollBodyPart : 
        Lanretor.Util.BaseBehaviour
    {
        #region Member Variables
        [SerializeField] Boat _boat;
        [SerializeField] RagdollBodyRegion _bodyRegion;

        /// <summary>
        /// A part found by both the root search and the parent search is stored once here, and the
        /// remove-then-add event accessors keep its handlers from being registered twice.
        /// </summary>
        HashSet<RagdollBodyPart> _otherParts;

        /// <summary>
        /// True while no boat is bound; only then do triggers produce any effect.
        /// </summary>
        bool _isFlailing;
        /// <summary>
        /// Set by this part's own splash or by any other part's Splashed event; once true,
        /// OnTriggerEnter does nothing.
        /// </summary>
        bool _didSplash;
        /// <summary>
        /// Set on entry, by this part or another, and cleared on exit; the exit effects stop only
        /// while it is set.
        /// </summary>
        bool _didSubmerge;


        BoxCollider _collider;
        RiverEffectsEmitter _emitter;
        bool _isInitialized;

        Action<RagdollBodyPart, bool> _splashed; // whether it splashed
        Action<RagdollBodyPart, bool> _submerged; // whether it started or stopped submerging
        /// <summary>
        /// Boat name used by the emitter as the key prefix for this ragdoll's bubbles and ripples;
        /// stays null if no boat was ever bound.
        /// </summary>
        string _characterIdentifier;

        /// <summary>
        /// Filled at the end of Start; the splash and underwater effects are attached to its
        /// GameObject rather than to this part's.
        /// </summary>
        RagdollBodyPart _biggestBodyPart;
        #endregion

        #region Getters/Setters
        public RagdollBodyRegion BodyRegion { get { return _bodyRegion; } }
        public bool IsFlailing { get { return _isFlailing; } set { _isFlailing = value; } }
        #endregion

        #region Events
        public event Action<RagdollBodyPart, bool> Splashed
        {
            add
            {
                // Removing before adding makes a repeated subscription of the same delegate a
                // no-op, so each handler is called once per raise.
                _splashed -= value;
                _splashed += value;
            }
            remove
            {
                _splashed -= value;
            }
        }

        public event Action<RagdollBodyPart, bool> Submerged
        {
            add
            {
                _submerged -= value;
                _submerged += value;
            }
            remove
            {
                _submerged -= value;
            }
        }

        #endregion

        private void Start()
        {
            if (_boat == null)
            {
                // SetBoat overwrites this: it becomes false if a parent Boat exists and stays true
                // otherwise.
                _isFlailing = true;
                var boat = GetComponentInParent<Boat>();
                SetBoat(boat);
            }
            else
            {
                SetBoat(_boat);
            }

            _collider = GetComponent<BoxCollider>();

            _otherParts = new HashSet<RagdollBodyPart>();
            // Gathers every part under the same root, siblings too, so any limb's splash silences the others.
            var childParts = transform.root.GetComponentsInChildren<RagdollBodyPart>();
            foreach (var part in childParts)
            {
                if (part == this)
                    continue;

                part.Splashed += OtherPartSplashedEventHandler;
                part.Submerged += OtherPartSubmergedEventHandler;
                _otherParts.Add(part);
            }

            // GetComponentsInParent includes this object's own component, hence the self check;
            // repeats of parts already found by the root search are absorbed by the set and the
            // accessors.
            var parentParts = GetComponentsInParent<RagdollBodyPart>();
            foreach (var part in parentParts)
            {
                if (part == this)
                    continue;

                part.Splashed += OtherPartSplashedEventHandler;
                part.Submerged += OtherPartSubmergedEventHandler;
                _otherParts.Add(part);
            }

            // Must follow the filling of _otherParts, because GetBiggestBodyPart returns this part
            // when the set is empty; the cache is still null here, so the search really runs.
            _biggestBodyPart = GetBiggestBodyPart();
        }

        public void SetRegion(RagdollBodyRegion region)
        {
            _bodyRegion = region;
        }

        private void SetBoat(Boat boat)
        {
            if (_boat != null)
                _boat.Died -= BoatDiedEventHandler;

            if (boat != null)
            {
                _boat = boat;
                _boat.Died += BoatDiedEventHandler;
                _characterIdentifier = _boat.name;
                _isFlailing = false;
            }
            else
            {
                _isFlailing = true;
            }
        }

        private void BoatDiedEventHandler(object sender)
        {
            if (_boat == (Boat)sender)
            {
                SetBoat(null);
            }
        }

        #region Event Handlers
        private void OtherPartSubmergedEventHandler(RagdollBodyPart otherPart, bool didSubmerge)
        {
            // Copies another part's state so the whole ragdoll agrees on whether it is under
            // water.
            _didSubmerge = didSubmerge;
        }

        private void OtherPartSplashedEventHandler(RagdollBodyPart otherPart, bool didSplash)
        {
            _didSplash = didSplash;
        }
        #endregion

        #region Collision Handling
        protected virtual void OnTriggerEnter(Collider collider)
        {
            if (!_isFlailing)
                return;

            if (_didSplash)
                return;

            // The emitter is cached from the first collider that has one; after that, the check
            // below ignores every trigger except the emitter's own object.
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

            if (collider.gameObject != _emitter.gameObject)
                return;

            // Raising Splashed with true sets _didSplash on every subscribed part, so only the
            // first part to touch the water makes the splash.
            _didSplash = true;
            if (_splashed != null)
                _splashed(this, _didSplash);

            _didSubmerge = true;
            if (_submerged != null)
                _submerged(this, _didSplash);

            // The impact splash, with audio, is placed at this part's position, while the bubbles
            // and ripples follow the biggest part.
            _emitter.EmitImpactSplashEffect(_biggestBodyPart.gameObject, this.transform.position, true);
            _emitter.StartEmittingUnderwaterEffects(_biggestBodyPart.gameObject, _characterIdentifier);
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            if (!_isFlailing)
                return;

            // Only a ragdoll that has entered the water, through this part or another, stops the
            // underwater effects.
            if (!_didSubmerge)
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

            if (collider.gameObject != _emitter.gameObject)
                return;

            // Cleared and broadcast before stopping, so exits by other parts that follow return
            // early.
            _didSubmerge = false;

            if (_submerged != null)
                _submerged(this, _didSubmerge);

            _emitter.StopEmittingUnderwaterEffects(_characterIdentifier);
        }
        #endregion

        /// <summary>
        /// Caches the result; a torso answers itself, otherwise the part with the highest region
        /// value wins.
        /// </summary>
        public RagdollBodyPart GetBiggestBodyPart()
        {
            // Once cached, the result is returned without searching; during Start it is still
            // null.
            if (_biggestBodyPart != null)
                return _biggestBodyPart;
            
            // A part with no other parts is its own biggest part.
            if (_otherParts == null || _otherParts.Count < 1)
                return this;

            if (_bodyRegion == RagdollBodyRegion.Torso)
                return this;
            
            // Starting from this part with a strict comparison means another part replaces it only
            // if that part's region is strictly greater; ties keep the current candidate.
            RagdollBodyPart maxPart = this;

            foreach (var part in _otherParts)
            {
                if (part.BodyRegion > maxPart.BodyRegion)
                    maxPart = part;
            }

            return maxPart;
        }
    }
}
