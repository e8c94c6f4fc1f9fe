using System;

namespace Characters
{
    /// <summary>
    /// One skin of a character: the skin used in a run, the one in the shop, optional own stats.
    /// </summary>
    [Serializable]
    public class CharacterSkinData
    {
        public string key;
        /// <summary>The rarity the scene code gives the skin's assets.</summary>
        public CharacterRarity rarity;
        public CharacterSkin ingameSkin;
        public CharacterSkin shopSkin;
        public SkinStats stats;
    }
}
