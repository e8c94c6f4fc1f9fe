using UnityEngine;
using Lanretor.Util;

namespace Lanretor.RowanMcPaddles
{
    /// <summary>
    /// Class to allow a body segment of a chaser to create splash effects.
    /// </summary>
    public class ChaserBodyPart : BaseBehaviour
    {
        #region Private Members

        private RiverEffectsEmitter _emitter;
        private bool _isInitialized;
        /// <summary>
        /// Starting as submerged means the first enter is ignored and the first splash can only
        /// come from leaving the water.
        /// </summary>
        private bool _didSubmerge = true; // Assume the body part has submerged from the start to make sure we don't emit splash effects when it spawns in

        #endregion
        #region Protected Methods

        protected virtual void OnTriggerEnter(Collider collider)
        {
            // Enter and exit alternate through this flag, so a repeated enter without an exit
            // never splashes twice.
            if (_didSubmerge) // This body part has already submerged once, this is not a re-submerge
                return;

            if (!_isInitialized)
            {
                // The emitter is taken from the first collider that carries one and then kept for
                // good.
                _emitter = collider.GetComponent<RiverEffectsEmitter>();
                if (_emitter != null)
                    _isInitialized = true;
                else
                    return;
            }

            // Triggers from any other object are ignored so only the river's own volume changes
            // the state.
            if (collider.gameObject != _emitter.gameObject)
                return;

            _didSubmerge = true;
            _emitter.EmitImpactSplashEffect(this.gameObject, transform.position, false);
        }

        protected virtual void OnTriggerExit(Collider collider)
        {
            if (!_didSubmerge) // This body part was not submerged in the first place, this is not a resurface
                return;

            if (!_isInitialized)
            {
                _emitter = collider.GetComponent<RiverEffectsEmitter>();
                if (_emitter != null)
                    _isInitialized = true;
                else
                    return;
            }

            if (collider.gameObject != _emitter.gameObject)
                return;

            // Cleared before emitting so the next enter counts as a fresh dive.
            _didSubmerge = false;
            _emitter.EmitImpactSplashEffect(this.gameObject, transform.position, false);
        }

        #endregion
    }
}
