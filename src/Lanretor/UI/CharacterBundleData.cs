using System;
using System.Collections.Generic;

namespace Lanretor.UI
{
    /// <summary>
    /// What the bundle of baseSkin's character grants: the character and these skins.
    /// </summary>
    [Serializable]
    public class CharacterBundleData
    {
        public CharacterSkinItem baseSkin;
        public List<CharacterSkinItem> bundleSkins = new List<CharacterSkinItem>();
    }
}
