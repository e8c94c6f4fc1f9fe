/*
 * Defines a skin asset as a key, a rarity and two lists of overrides. Texture targets pair a
 * texture location with a material and an index, and object targets pair an accessory location
 * with a prefab. The Add helpers create a list on first use, so editing code can add to a skin
 * whose lists are still null.
 */
using UnityEngine;
using System.Collections.Generic;
using Characters;

// A skin is a set of overrides to render and accessory locations
namespace Characters {
    [CreateAssetMenu(fileName = "CharacterSkin", menuName = "Lanretor/Characters/New Skin")]
    [System.Serializable]
    public class CharacterSkin : ScriptableObject {

        // Regular data fields
        public string skinKey;

        public CharacterRarity rarity;

        // Skins are a set of overrides for accessory locations and material overrides
        public List<TextureTarget> texTargets;
        public List<ObjectTarget> objTargets;

        public void ClearTextureTargets() {
            if(texTargets != null) {
                texTargets.Clear();
            }

            // The old list is emptied before it is replaced, so any other code still holding it
            // also sees it empty.
            texTargets = new List<TextureTarget>();
        }

        public void AddTextureTarget(TextureTarget target) {
            if(texTargets == null) {
                texTargets = new List<TextureTarget>();
            }
            texTargets.Add(target);
        }

        public void ClearObjectTargets() {
            if(objTargets != null) {
                objTargets.Clear();
            }
            objTargets = new List<ObjectTarget>();
        }

        public void AddObjectTarget(ObjectTarget target) {
            if(objTargets == null) {
                objTargets = new List<ObjectTarget>();
            }
            objTargets.Add(target);
        }
    }

    [System.Serializable]
    public class ObjectTarget {
        public AccessoryLocation accLocation;
        public GameObject prefab;

        /// <summary>
        /// Only the location is set; prefab stays null until it is assigned.
        /// </summary>
        public ObjectTarget(AccessoryLocation accLocation) {
            this.accLocation = accLocation;
        }
    }

    [System.Serializable]
    public class TextureTarget {
        public TextureLocation texLocation;
        public Material material;
        public int index;

        public TextureTarget(TextureLocation texLocation, Material material, int index) {
            this.texLocation = texLocation;
            this.material = material;
            this.index = index;
        }
    }
}
