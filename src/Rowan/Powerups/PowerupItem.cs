/*
 * One-shot powerup carrier: ApplyPowerup clears the boat's current powerups, has the subclass
 * build an effect, gives it to the boat and then destroys its own GameObject.
 */
using UnityEngine;

namespace Rowan.Powerups {
    public class PowerupItem : MonoBehaviour {
        public string iconKey;
        public float duration = 1;

        /// <summary>
        /// Copies duration and iconKey onto the effect; subclasses extend this for their own
        /// fields.
        /// </summary>
        protected virtual void LoadComponent<T>(T component) where T : PowerupEffect {
            component.duration = duration;
            component.iconKey = iconKey;
        } //LoadComponent

        public virtual void ApplyPowerup(Boat boat) {
            ClearPowerups(boat);
            boat.AddPowerup(CreatePowerupEffect(boat));
            DestroyPowerup(boat);
        } //ApplyPowerup

        protected virtual PowerupEffect CreatePowerupEffect(Boat boat) {
            // The base has no effect to build, so every usable subclass must override this.
            throw new System.NotImplementedException("CreatePowerupEffect was not implemented");
        } //CreatePowerupEffect

        protected virtual void ClearPowerups(Boat boat) {
            boat.ClearPowerups();
        } //ClearPowerups

        protected virtual void DestroyPowerup(Boat boat) {
            GameObject.Destroy(this.gameObject);
        } //DestroyPowerup
    } //PowerupItem
} //Rowan.Powerups
