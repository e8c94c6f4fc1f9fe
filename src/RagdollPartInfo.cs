/*
 * Names one ragdoll part with a key and a search pattern and holds the Transform found for it.
 * Copy keeps the key and pattern but leaves transform null.
 */
using System;
using UnityEngine;

[Serializable]
public class RagdollPartInfo
{
    public string key;
    public string primarySearch;

    public Transform transform;

    public RagdollPartInfo(string key, string primarySearch)
    {
        this.key = key;
        this.primarySearch = primarySearch;
    }

    public bool HasAttachment()
    {
        return transform != null;
    }

    public RagdollPartInfo Copy()
    {
        return new RagdollPartInfo(key, primarySearch);
    }
}
