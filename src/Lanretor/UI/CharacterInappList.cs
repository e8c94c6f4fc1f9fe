using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.UI
{
    /// <summary>
    /// The characters, skins and bundles sold for real money, and what each bundle holds.
    /// </summary>
    public class CharacterInappList : ScriptableObject
    {
        public List<CharacterInAppData> characterInApps = new List<CharacterInAppData>();
        public List<CharacterBundleData> bundles = new List<CharacterBundleData>();

        /// <summary>
        /// The store entry of this character and skin, or null.
        /// </summary>
        public CharacterInAppData GetCharacterInappData(CharacterSkinItem item)
        {
            return characterInApps.Find(d => d.characterSkin.characterKey == item.characterKey && d.characterSkin.skinKey == item.skinKey);
        }

        public string GetProductIDForCharacterSkin(CharacterSkinItem item)
        {
            return GetCharacterInappData(item)?.productID;
        }

        /// <summary>
        /// The character and skin a product sells, or null.
        /// </summary>
        public CharacterSkinItem GetCharacterDataForProductId(string productId)
        {
            return characterInApps.Find(d => d.productID == productId)?.characterSkin;
        }

        /// <summary>
        /// The bundle of the item's character, or null if it has none.
        /// </summary>
        public CharacterBundleData GetCharacterBundleData(CharacterSkinItem item)
        {
            return bundles.Find(b => b.baseSkin.characterKey == item.characterKey);
        }
    }
}
