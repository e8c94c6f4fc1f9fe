using UnityEngine;

namespace RivrAPI
{
    /// <summary>
    /// Rivr profile themes by theme upgrade level.
    /// </summary>
    [CreateAssetMenu(fileName = "ThemeList", menuName = "Lanretor/Rivr/Theme List")]
    public class ThemeList : ScriptableObject
    {
        public ThemeData[] themes;

        /// <summary>
        /// Levels past the last theme get the last theme.
        /// </summary>
        public ThemeData GetThemeForLevel(int level)
        {
            return themes[Mathf.Clamp(level, 0, themes.Length - 1)];
        }
    }
}
