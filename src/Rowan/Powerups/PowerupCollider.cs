/*
 * Pickup trigger: when a collider carrying a PowerupCollector enters, it instantiates the powerup
 * prefab, applies its PowerupItem to the collector's boat and, by default, destroys itself.
 */
using UnityEngine;

namespace Rowan.Powerups {
    public class PowerupCollider : MonoBehaviour {
        public GameObject powerupPrefab;
        public bool destroyOnCollect = true;

        protected virtual void OnTriggerEnter(Collider collider) {
            PowerupCollector collector = collider.GetComponent<PowerupCollector>();
            if(collector != null) {
                GameObject obj = Instantiate(powerupPrefab);
                // The prefab must carry a PowerupItem; without one, item is null and the next call
                // throws.
                PowerupItem item = obj.GetComponent<PowerupItem>();

                item.ApplyPowerup(collector.boat);

                if (destroyOnCollect) {
                    Destroy(this.gameObject);
                }
            } //collector is valid
        } //OnTriggerEnter

    } //PowerupCollider
} //Rowan.Powerups
