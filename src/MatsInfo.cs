using System;
using UnityEngine;

/// <summary>
/// Materials the skin importer assigns to a mesh.
/// </summary>
[Serializable]
public class MatsInfo
{
    public Material[] materials;
}
