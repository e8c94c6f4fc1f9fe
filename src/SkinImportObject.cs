using System.Collections.Generic;
using UnityEngine;
using Characters;
using Lanretor.Util;

//Game designer editor file to configure skin properties and map the skin to an FBX file

[CreateAssetMenu(fileName ="Skin Importer", menuName="Lanretor/Importer/Skin Importer")]
public class SkinImporter : ScriptableJSONObject
{
    public string characterKey;
    public string packKey;

    public List<SkinImportData> skinsToImport;
    public List<PrefabCreatorData> prefabsToCreate;

    public GameObject shopSkeleton;
    public GameObject ingameSkeleton;

    public SkinImporter()
    {
        skinsToImport = new List<SkinImportData>();
        prefabsToCreate = new List<PrefabCreatorData>();
    }
}

[System.Serializable]
public class PrefabCreatorData
{
    //A key to use when requesting this prefab from the pool
    public string key;

    //Animation key, if one is needed
    public string animationKey;

    //If this prefab item uses an animation, use this parameter
    public bool hasAnimation;

    //If this effect changes visuals based on water state, use this one
    public bool shouldFloat;

    //Boolean used to toggle the foldout in egditor
    public bool isExpanded;

    //Use if this effect is never actuallly spanwned in game and only used for splashes
    public bool splashOnly;

    //BoxCollider data used for the root object
    public BoxColliderData boxColliderData;

    //Each individual item that is added to this prefab
    public List<PrefabItemData> prefabItems;

    public PrefabCreatorData()
    {
        // A new prefab always starts with one empty item, so the list is never empty by default.
        prefabItems = new List<PrefabItemData>() { new PrefabItemData() };
    }

    public PrefabCreatorData Copy()
    {
        PrefabCreatorData copy = new PrefabCreatorData();

        copy.animationKey = animationKey;
        copy.hasAnimation = hasAnimation;
        copy.shouldFloat = shouldFloat;
        copy.isExpanded = isExpanded;
        copy.key = key;
        copy.splashOnly = splashOnly;
        // Throws if boxColliderData is null; items are deep copied through their own Copy so edits
        // to the copy do not touch this one.
        copy.boxColliderData = boxColliderData.Copy();

        copy.prefabItems = new List<PrefabItemData>();

        foreach(PrefabItemData i in prefabItems)
        {
            copy.prefabItems.Add(i.Copy());
        }

        return copy;
    }
}

[System.Serializable]
public class PrefabItemData
{
    public TransformData transformData;

    public GameObject mesh;

    public MatsInfo meshMats;
    public MatsInfo meshMats2;

    public bool secondMaterial = false;

    public bool transformIsExpanded;

    public PrefabItemData()
    {

    }

    public PrefabItemData Copy()
    {
        // Mesh and material references are shared with the source, while transformData is deep
        // copied and throws if it is null.
        PrefabItemData copy = new PrefabItemData()
        {
            transformData = transformData.Copy(),
            mesh = mesh,
            meshMats = meshMats,
            meshMats2 = meshMats2,
            secondMaterial = secondMaterial
        };

        return copy;
    }

}

[System.Serializable]
public class SkinImportData
{
    //Foldout for inspector
    public bool isExpanded;

    //Unique key for this skin
    public string skinKey;

    //Product ID for unity IAP
    public string productID;

    //What rarity does this skin have?
    public CharacterRarity rarity = CharacterRarity.Common;

    //The targets to import this skins data into
    public List<ObjectImportTarget> objImports;

    //All the textures that should be imported
    public List<TextureImportTarget> texImports;

    public SkinImportData()
    {
        objImports = new List<ObjectImportTarget>();
        texImports = new List<TextureImportTarget>();
    }

    public SkinImportData Copy()
    {
        // The import lists' items are copied through their own Copy.
        SkinImportData copy = new SkinImportData();

        copy.isExpanded = isExpanded;
        copy.skinKey = skinKey;
        copy.productID = productID;
        copy.rarity = rarity;

        foreach (ObjectImportTarget o in objImports)
        {
            copy.objImports.Add(o.Copy());
        }

        foreach (TextureImportTarget t in texImports)
        {
            copy.texImports.Add(t.Copy());
        }

        return copy;
    }
}

[System.Serializable]
public class ObjectImportTarget
{
    //Editor variable
    public bool isExpanded;

    //Which object do we want to map this onto
    public AccessoryLocation accLocation;

    //What's the name of the object we want to map it to
    public string objectName;

    //Should we use this for the ingame skeleton
    public bool useIngame = true;

    //Should we use this for the shop skeleton
    public bool useShop = true;

    public ObjectImportTarget()
    {

    }

    public ObjectImportTarget Copy()
    {
        // isExpanded is not copied and falls back to false.
        ObjectImportTarget copy = new ObjectImportTarget()
        {
            accLocation = accLocation,
            objectName = objectName,
            useIngame = useIngame,
            useShop = useShop
        };

        return copy;
    }
}

[System.Serializable]
public class TextureImportTarget
{
    //Which part of the character will this texture target
    public TextureLocation texLocation;

    //What is the path to the texture we want to import
    public MatsInfo textureMaterial;

    //What index for a sequenced texture, -1 would signify a texture list
    public int index;


    public TextureImportTarget()
    {

    }

    public TextureImportTarget Copy()
    {
        TextureImportTarget copy = new TextureImportTarget()
        {
            texLocation = texLocation,
            textureMaterial = textureMaterial,
            index = index
        };

        return copy;
    }
}

[System.Serializable]
public class BoxColliderData
{
    public Vector3 center;
    public Vector3 size;

    public BoxColliderData()
    {
        center = Vector3.zero;
        size = Vector3.one;
    }

    public BoxColliderData(Vector3 center, Vector3 size)
    {
        this.center = center;
        this.size = size;
    }

    /// <summary>
    /// Returns a fresh instance on each get, so changing it never alters later defaults.
    /// </summary>
    public static BoxColliderData Default
    {
        get
        {
            BoxColliderData data = new BoxColliderData()
            {
                center = Vector3.zero,
                size = Vector3.one
            };

            return data;
        }
    }

    public BoxColliderData Copy()
    {
        return new BoxColliderData(center, size);
    }
}

[System.Serializable]
public class TransformData
{
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 scale;

    public TransformData()
    {
        position = Vector3.zero;
        rotation = Vector3.zero;
        scale = Vector3.one;
    }

    public TransformData(Vector3 position, Vector3 rotation, Vector3 scale)
    {
        this.position = position;
        this.rotation = rotation;
        this.scale = scale;
    }

    public static TransformData Default
    {
        get
        {
            TransformData data = new TransformData();

            // Repeats what the constructor already set, giving zero position and rotation with
            // unit scale.
            data.position = data.rotation = Vector3.zero;
            data.scale = Vector3.one;

            return data;
        }
    }

    public TransformData Copy()
    {
        return new TransformData(position, rotation, scale);
    }
}
