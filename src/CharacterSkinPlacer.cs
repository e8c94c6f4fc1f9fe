/*
 * Applies a CharacterSkin to a character by looking up the child points it targets. Accessory and
 * texture points are gathered from all children, inactive ones included, and keyed by their
 * location. The skin's texture targets and object targets are then pushed into the matching
 * points. Placing a skin also collects the child renderers that SetTint later writes the _Tint
 * value to, so PlaceCharacterSkin must run before SetTint.
 */
using UnityEngine;
using System.Collections.Generic;
using Characters;

public class CharacterSkinPlacer : MonoBehaviour {

    Dictionary<AccessoryLocation, AccessoryPoint> accessoryDict;
    Dictionary<TextureLocation, TexturePoint> textureDict;

    public float tintValue;
    protected Renderer[] renderers;

    /// <summary>
    /// Rebuilds both lookups the same way OnEnable does, for use when points are added or removed
    /// under this object after it was enabled.
    /// </summary>
    public void ReloadPlacers() {
        accessoryDict = AccessoryPointsInChildren(this.gameObject);
        textureDict = TexturePointsInChildren(this.gameObject);
    }

    public void OnEnable() {
        accessoryDict = AccessoryPointsInChildren(this.gameObject);
        textureDict = TexturePointsInChildren(this.gameObject);
    }

    public static Dictionary<AccessoryLocation, AccessoryPoint> AccessoryPointsInChildren(GameObject root) {
        Dictionary<AccessoryLocation, AccessoryPoint> accDict = new Dictionary<AccessoryLocation, AccessoryPoint>();
        AccessoryPoint[] accessoryPoints = root.GetComponentsInChildren<AccessoryPoint>(true);
        foreach (var accPoint in accessoryPoints)
        {
            // Add throws if two points share a location, so each location may appear only once in
            // the hierarchy.
            accDict.Add(accPoint.accessoryLocation, accPoint);
        }
        return accDict;
    }

    public static Dictionary<TextureLocation, TexturePoint> TexturePointsInChildren(GameObject root) {
        Dictionary<TextureLocation, TexturePoint> texDict = new Dictionary<TextureLocation, TexturePoint>();
        TexturePoint[] texturePoints = root.GetComponentsInChildren<TexturePoint>(true);
        foreach (var texPoint in texturePoints)
        {
            texDict.Add(texPoint.texLocation, texPoint);
        }
        return texDict;
    }

    public static void PlaceCharacterSkin(CharacterSkin skin, Dictionary<TextureLocation, TexturePoint> textureDict, Dictionary<AccessoryLocation, AccessoryPoint> accessoryDict) {

        if(skin == null) {
            return;
        }

        // Go through all the texture and object targets and inject the prefabs and materials to the points
        foreach (var texTarget in skin.texTargets)
        {
            // This is a direct index, so a texture target whose location has no point throws
            // KeyNotFoundException. Object targets below with no matching point are skipped
            // instead.
            TexturePoint texPoint = textureDict[texTarget.texLocation];
            texPoint.SetTextureData(texTarget.material, texTarget.index);
        }

        foreach (var objTarget in skin.objTargets)
        {
            if(!accessoryDict.ContainsKey(objTarget.accLocation)) {
                continue;
            }
            AccessoryPoint accPoint = accessoryDict[objTarget.accLocation];
            accPoint.SetAccessoryData(objTarget.prefab);
        }
    }

    public void SetTint(float value) {
        tintValue = value;

        if (renderers.Length > 0)
        {
            // In play mode each renderer's own materials are edited. In edit mode the shared
            // materials are changed, which alters the material assets that every renderer using
            // them shares.
            if (Application.isPlaying)
            {
                foreach (var r in renderers)
                {
                    if (r == null)
                    {
                        continue;
                    }
                    var mats = r.materials;
                    foreach (var m in mats)
                    {
                        m.SetFloat("_Tint", tintValue);
                    }
                    // The edited array is assigned back so the renderer holds the updated
                    // materials.
                    r.materials = mats;
                }
            }
            else
            {
                foreach (var r in renderers)
                {
                    var mats = r.sharedMaterials;
                    foreach (var m in mats)
                    {
                        m.SetFloat("_Tint", tintValue);
                    }
                    r.sharedMaterials = mats;
                }
            }
        }
    }

    public void ClearCharacterSkin() {
        // Only accessory points are cleared; texture points keep whatever the last skin set.
        foreach (var accPoint in accessoryDict.Values)
        {
            accPoint.ClearPoint();
        }
    }

    public void PlaceCharacterSkin(CharacterSkin skin) {
        PlaceCharacterSkin(skin, textureDict, accessoryDict);
        // The renderers are collected after placement so the list reflects the hierarchy once the
        // accessory points have been set.
        renderers = GetComponentsInChildren<Renderer>();
    }
}
