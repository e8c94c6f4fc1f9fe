/*
 * Skins are looked up by key with a linear search. Unknown keys give null, except in the stat
 * lookup, which falls back to the character's own stats. Static helpers turn a facing direction
 * into a model rotation around Y. Others sort gachapon rarities into character or skin prizes and
 * map them onto CharacterRarity.
 */
using System.Collections.Generic;
using Rowan.Powerups;
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// One playable character: its prefabs, skins, stunt powerup and shop placement.
    /// </summary>
    [CreateAssetMenu(fileName = "CharacterData", menuName = "Lanretor/Characters/New Character")]
    public class CharacterData : ScriptableObject
    {
        public string key;
        public string packKey = "";
        public CharacterRarity rarity;
        public Sprite portrait;
        public GameObject gamePrefab;
        public GameObject shopPrefab;
        public CharacterFacingDirection facingDirection;
        public Vector3 positionOffsetSelected;
        public bool invertIntroStart;
        public bool invertIntroMovement;
        public PowerupType powerup;
        /// <summary>Stats of every skin without its own.</summary>
        public SkinStats stats = new SkinStats();
        public List<CharacterSkinData> skins = new List<CharacterSkinData>();

        /// <summary>
        /// Null when the character has no skin of that key.
        /// </summary>
        public CharacterSkin IngameSkinForKey(string skinKey)
        {
            CharacterSkinData skin = SkinForKey(skinKey);
            return skin == null ? null : skin.ingameSkin;
        }

        public CharacterSkin ShopSkinForKey(string skinKey)
        {
            CharacterSkinData skin = SkinForKey(skinKey);
            return skin == null ? null : skin.shopSkin;
        }

        /// <summary>
        /// A copy of the skin's stats, or of the character's when the skin has none.
        /// </summary>
        public SkinStats CharacterStatsForKey(string skinKey)
        {
            CharacterSkinData skin = SkinForKey(skinKey);
            // A known skin whose stats field is null also falls back to the character's stats.
            return (skin != null && skin.stats != null ? skin.stats : stats).Clone();
        }

        CharacterSkinData SkinForKey(string skinKey)
        {
            // The first skin with a matching key wins, so a duplicate key after it is unreachable.
            return skins.Find(s => s.key == skinKey);
        }

        public static Quaternion RotationForCharacterDirection(CharacterFacingDirection direction)
        {
            // Front falls to the default, so it and any unlisted value turn 180°. Left is 90°,
            // Right -90°, and Back gets no rotation.
            switch (direction)
            {
                case CharacterFacingDirection.Left: return Quaternion.Euler(0f, 90f, 0f);
                case CharacterFacingDirection.Right: return Quaternion.Euler(0f, -90f, 0f);
                case CharacterFacingDirection.Back: return Quaternion.identity;
                default: return Quaternion.Euler(0f, 180f, 0f);
            }
        }

        public static bool IsCharacter(GachaponRarity rarity)
        {
            // Only the three _Char rarities count as characters; any other value, the _Acc ones
            // included, returns false.
            return rarity == GachaponRarity.Common_Char || rarity == GachaponRarity.Rare_Char || rarity == GachaponRarity.Epic_Char;
        }

        public static CharacterRarity ConverRarity(GachaponRarity rarity)
        {
            // Rare and Epic of either kind map across; everything else becomes Common, so
            // Legendary is never returned.
            switch (rarity)
            {
                case GachaponRarity.Rare_Acc:
                case GachaponRarity.Rare_Char:
                    return CharacterRarity.Rare;
                case GachaponRarity.Epic_Acc:
                case GachaponRarity.Epic_Char:
                    return CharacterRarity.Epic;
                default:
                    return CharacterRarity.Common;
            }
        }
    }
}
