/*
 * Asset listing, in priority order, the characters that can be offered on trial, plus a trial
 * count. NextTrialCharacter returns the first listed character that PlayerDataManager reports as
 * not purchased, or null when every one is owned.
 */
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

[CreateAssetMenu(fileName = "TrialCharacterList", menuName = "Lanretor/Characters/Trial Character List")]
public class TrialCharacterList : ScriptableJSONObject {
    [SerializeField] private int _trialCount;
    [SerializeField] private List<CharacterSkinRarityItem> trialableCharacters;

    public int TrialCount => _trialCount;

    public void AddCharacter(CharacterSkinRarityItem item) {
        // The list is created on demand so that the first AddCharacter call works on a fresh
        // asset.
        if (trialableCharacters == null) {
            trialableCharacters = new List<CharacterSkinRarityItem>();
        }
        
        trialableCharacters.Add(item);
    }

    public CharacterSkinRarityItem NextTrialCharacter() {
        for (int i = 0; i < trialableCharacters.Count; i++) {
            if (!SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased(trialableCharacters[i].characterKey)) {
                return trialableCharacters[i];
            }
        }

        return null;
    }

    public void ClearCharacters() {
        trialableCharacters.Clear();
    }
}
