/*
 * Holds a serialized array of character data and, on enable, indexes it by character key and by
 * pack key so lookups need not scan the array. Key and pack lookups return null when nothing
 * matches, while IndexForCharacter scans the array for a position.
 */
using UnityEngine;
using System.Collections.Generic;
using Characters;

[CreateAssetMenu(fileName = "CharacterList", menuName = "Lanretor/Characters/New List")]
[System.Serializable]
public class CharacterList : ScriptableObject {
    [SerializeField]
    CharacterData[] characters;

    Dictionary<string, CharacterData> characterDict;
    Dictionary<string, List<CharacterData>> packDict;

    void OnEnable() {
        characterDict = new Dictionary<string, CharacterData>();
        packDict = new Dictionary<string, List<CharacterData>>();

        // Create the dictionary
        for(int i = 0; i < characters.Length; i++) {
            CharacterData characterData = characters[i];
            // Dictionary.Add throws on a repeated key, so every character key in the array must be
            // unique.
            characterDict.Add(characterData.key, characterData);
        }

        // Create the pack dictionary
        for(int i = 0; i < characters.Length; i++) {
            CharacterData characterData = characters[i];

            // If the character data has a pack key
            if(characterData.packKey.Length > 0) {

                // If the pack dictionary doesn't have a list for this particular pack
                // then create one
                if(!packDict.ContainsKey(characterData.packKey)) {
                    packDict[characterData.packKey] = new List<CharacterData>();
                }

                // Add the character to the list, whether it was created or not
                packDict[characterData.packKey].Add(characterData);
            }
        }
    }


    public CharacterData[] Characters {
        get { return characters; }
    }

    public CharacterData CharacterDataForKey(string key) {
        if(characterDict.ContainsKey(key)) {
            return characterDict[key];
        }
        return null;
    }

    public int IndexForCharacter(string key) {
        int index = 0;

        foreach (var c in characters)
        {
            // Returns the first match; -1 means no character has this key.
            if(c.key == key) {
                return index;
            }
            index++;
        }

        return -1;
    }

    public CharacterData[] GetAll() {
        // Array.Clone is shallow: callers get their own array but the same CharacterData objects.
        return (CharacterData[])characters.Clone();
    }

    public CharacterData[] CharactersForPack(string packKey) {
        List<CharacterData> packCharacters;
        // TryGetValue leaves packCharacters null for an unknown pack, so unknown and empty packs
        // both return null. A known pack builds a fresh array on each call.
        packDict.TryGetValue(packKey, out packCharacters);
        if(packCharacters == null || packCharacters.Count == 0) {
            return null;
        }
        return packCharacters.ToArray();
    }
}
