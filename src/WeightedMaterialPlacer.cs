/*
 * Assigns one material, drawn by a WeightedRandomizer from the listed entries, to a mesh renderer,
 * also in edit mode.
 */
using Lanretor.Util;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WeightedMaterialPlacer : MonoBehaviour
{
    [System.Serializable]
    public class WeightedMaterial : WeightedItem<Material>
    {
    }
    
    public MeshRenderer meshRenderer;
    public List<WeightedMaterial> materials;

    public void Replace()
    {
        var randomizer = new WeightedRandomizer<Material>();
        foreach (WeightedMaterial material in materials)
        {
            randomizer.AddItem(material);
        }

        // Setting sharedMaterial changes the renderer's material without creating a per-renderer
        // copy.
        meshRenderer.sharedMaterial = randomizer.GetOne();
    }
}
