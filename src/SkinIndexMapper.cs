/*
 * Maps each character's skin keys to short indexes and back. The mapper keys its groups by
 * character, and each group keeps two dictionaries built from its items array.
 * RepopulateDictionary must run, after any SetSkinIndexGroups call, before lookups, because it
 * alone builds the mapper's dictionary and rebuilds every group's dictionaries. Unknown characters
 * or keys yield null or -1.
 */
using UnityEngine;
using System.Collections.Generic;

//Our unsaved DataObject to track our skins.
[CreateAssetMenu(fileName = "SkinIndexMapper",menuName = "Lanretor/Data/New SkinIndexMapper")]
public class SkinIndexMapper : ScriptableObject{
    [SerializeField]
    private SkinIndexGroup[] _groups;

    [SerializeField]
    private Dictionary<string, SkinIndexGroup> groupDict;

    public void RepopulateDictionary(){
        groupDict = new Dictionary<string, SkinIndexGroup>();
        foreach(SkinIndexGroup g in _groups){
            // Add throws on a repeated character key, which stops the rebuild partway through.
            groupDict.Add(g.CharacterKey, g);
            g.RebuildItems();
        }
    }

    public string GetSkinKeyForSkinIndex(string characterKey, short index){
        SkinIndexGroup group = IndexGroupForCharacterKey(characterKey);
        if (group != null){
            return group.IndexTokey(index);
        }
        return null;
    }

    /// <summary>
    /// -1 means "not found" for both an unknown character and an unknown skin key, so callers
    /// cannot tell these cases apart.
    /// </summary>
    public short GetSkinIndexForSkinKey(string characterKey, string skinKey){
        SkinIndexGroup group = IndexGroupForCharacterKey(characterKey);
        if (group != null){
            return group.KeyToIndex(skinKey);
        }
        return -1;
    }

    private SkinIndexGroup IndexGroupForCharacterKey(string characterKey)
    {
        if(groupDict.ContainsKey(characterKey))
        {
            return groupDict[characterKey];
        }
        return null;
    }

    /// <summary>
    /// New groups are not searchable until RepopulateDictionary runs again.
    /// </summary>
    public void SetSkinIndexGroups(SkinIndexGroup[] groups)
    {
        this._groups = groups;
    }
}

[System.Serializable]
public struct SkinIndexItem
{
    [SerializeField]
    private short _index;

    [SerializeField]
    private string _skinKey;

    public SkinIndexItem(string skinKey, short index)
    {
        this._skinKey = skinKey;
        this._index = index;
    }

    public short Index { get { return _index; } }

    public string SkinKey { get { return _skinKey; } }
}

[System.Serializable]
public class SkinIndexGroup
{
    [SerializeField]
    private SkinIndexItem[] _items;

    [SerializeField]
    private string _characterKey;

    [SerializeField]
    private Dictionary<string, short> keyToIndexDict;

    [SerializeField]
    private Dictionary<short, string> indexToKeyDict;

    public SkinIndexGroup(string characterKey)
    {
        this._characterKey = characterKey;
    }

    public string CharacterKey { get { return _characterKey; } }

    public void SetSkinIndexItems(SkinIndexItem[] items)
    {
        _items = items;
    }

    public short KeyToIndex(string key)
    {
        if(keyToIndexDict.ContainsKey(key))
        {
            return keyToIndexDict[key];
        }
        return -1;
    }

    public string IndexTokey(short index)
    {
        if(indexToKeyDict.ContainsKey(index))
        {
            return indexToKeyDict[index];
        }
        return null;
    }

    public void RebuildItems()
    {
        keyToIndexDict = new Dictionary<string, short>();
        indexToKeyDict = new Dictionary<short, string>();

        foreach(SkinIndexItem item in _items)
        {
            // Both dictionaries are built from the same items, and Add throws on duplicates, so
            // each key and each index must be unique within a group. For example, with items
            // ("a",0) and ("b",0), "b" enters keyToIndexDict and then the index Add throws.
            keyToIndexDict.Add(item.SkinKey, item.Index);
            indexToKeyDict.Add(item.Index, item.SkinKey);
        }
    }
}
