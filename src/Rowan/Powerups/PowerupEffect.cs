/*
 * Base for timed boat effects. StartEffect binds the boat, listens for its death, spawns an
 * optional icon above it and counts the use. Update counts duration down, and either expiry or
 * boat death stops the effect and removes the component.
 */
using UnityEngine;
using Lanretor.Recycler;

namespace Rowan.Powerups {
    public class PowerupEffect : MonoBehaviour {
        public float duration;
        public Boat boat;
        public GameObject icon;

        [SerializeField]
        protected PowerupType type;
        public PowerupType Type {
            get { return type; }
        } //Type

        [HideInInspector]
        public string iconKey;
        protected virtual void Update() {
            // A duration already below zero is treated as finished, so the stop happens only when
            // the countdown crosses zero.
            if (duration < 0f) {
                return;
            } //duration is finished
            // Time.deltaTime follows Time.timeScale: at 0.7, a 5 s duration lasts about 7.1 real
            // seconds.
            duration -= Time.deltaTime;

            if (duration < 0f) {
                StopEffect(boat);
                GameObject.Destroy(this);
            } //Effect is over
        } //Update

        public virtual void StartEffect(Boat boat) {
            this.boat = boat;
            boat.Died += BoatDiedEventHandler;

            if(iconKey != null) {
                icon = ObjectRecycler.Instance.Spawn(iconKey);
                icon.transform.SetParent(boat.transform);
                icon.transform.localPosition = new Vector3(0, 1.0f, 0);
            } //icon != null
            GameDataManager.Instance.currentRunData.powerUpsUsed++;

        }//StartEffect

        public virtual void StopEffect(Boat boat) {
            // Unsubscribing first keeps a later death from stopping the effect a second time.
            boat.Died -= BoatDiedEventHandler;

            if (icon != null) {
                icon.GetComponent<Recyclable>().Return();
            } //icon is valid
        } //StopEffect

        protected virtual void BoatDiedEventHandler(object sender) {
            this.StopEffect(this.boat);
            GameObject.Destroy(this);
        } //BoatDiedEventHandler

    } //PowerupEffect
} //Rowan.Powerups
