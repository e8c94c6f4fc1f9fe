/*
 * Context-menu checks that run a SkinIndexMapper lookup in either direction for characterKey and
 * log the result.
 */
using UnityEngine;

public class SkinMapperTester : MonoBehaviour
{
    [SerializeField]
    private SkinIndexMapper mapper;

    public string characterKey;

    public short _index;
    public string _key; 
    [ContextMenu("Key To Index")]
    public void TestKeyToIndex()
    {
        // Maps the skin key to its index under characterKey.
        short currentIndex = mapper.GetSkinIndexForSkinKey(characterKey, _key);
        Debug.Log("TRIED FINDING: " + characterKey + " WITH KEY: " + _key + " RESULT IS: " + currentIndex);
    }
    [ContextMenu("Index To Key")]
    public void TextIndexToKey()
    {
        string currentKey = mapper.GetSkinKeyForSkinIndex(characterKey, _index);

        Debug.Log("TRIED FINDING: " + characterKey + " WITH INDEX: " + _index + " RESULT IS: " + currentKey);
    }
}
