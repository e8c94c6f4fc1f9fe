/*
 * Keeps gachapon rarities in a list used front-first like a queue: entries are appended directly
 * or generated by PlayerDataManager, read at index 0 and removed from the front.
 */
using Lanretor.Util;
using System.Collections.Generic;
using UnityEngine;
using UniversalEvents;
using Lanretor.Events;

public class GachaManager : SingletonBehaviour<GachaManager> {
    public int lastSetIndex = 0;

    public List<GachaponRarity> rarities = new List<GachaponRarity>();

    private void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void AddRarity(GachaponRarity rarity) {
        rarities.Add(rarity);
    }

    public void RandomizeRarity(int count) {
        // A zero or negative count adds nothing.
        for (var i = 0; i < count; i++) {
            var choice = PlayerDataManager.Instance.GenerateGachaRarity();

            rarities.Add(choice);
        }
    }

    public void PopGachapon() {
        // On an empty list this and the index in NextGachaponRarity throw
        // ArgumentOutOfRangeException, so check GetGachapons first.
        rarities.RemoveAt(0);
    }

    public void RemoveAllGachas() {
        rarities.Clear();
    }

    public int GetGachapons() => rarities.Count;

    public GachaponRarity NextGachaponRarity() => rarities[0];
}
