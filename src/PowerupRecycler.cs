/*
 * Turns four inspector toggles into weighted spawn keys for the WeightedPlacer base before the
 * base's own Start runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Recycler;

public class PowerupRecycler : WeightedPlacer {

    [System.Serializable]
    public class PowerupPair {
        public bool enabled;
        public int weight;
    } //PowerupPair

    public PowerupPair canCoin;
    public PowerupPair canSpeed;
    public PowerupPair canSloMo;
    public PowerupPair canMagnet;

    public override void Start() {
        // Entries are appended, so keys already in list are kept alongside these.
        if(list == null) {
            list = new List<StringIntPair>();
        }

        // A pair counts only when it is enabled and has a positive weight; a weight of 0 or below
        // skips it even when enabled.
        if (canCoin.enabled && canCoin.weight > 0) {
            list.Add(new StringIntPair("collectible_coin", canCoin.weight));
        }

        if (canSpeed.enabled && canSpeed.weight > 0) {
            list.Add(new StringIntPair("speedboost_powerup", canSpeed.weight));
        }

        if (canSloMo.enabled && canSloMo.weight > 0) {
            list.Add(new StringIntPair("slomo_powerup", canSloMo.weight));
        }

        if (canMagnet.enabled && canMagnet.weight > 0) {
            list.Add(new StringIntPair("coinmagnet_powerup", canMagnet.weight));
        }

        // Called last so the base sees the finished list.
        base.Start();
    }
}//PowerupRecycler
