using System;
using UnityEngine;

namespace Lanretor.UI
{
    /// <summary>
    /// A character or skin sold in the store (skin key "default" sells the character, "bundle"
    /// its bundle); priceString is the price shown when the store gives none.
    /// </summary>
    [Serializable]
    public class CharacterInAppData
    {
        public CharacterSkinItem characterSkin;
        public Sprite image;
        public string productID;
        public string priceString;
    }
}
