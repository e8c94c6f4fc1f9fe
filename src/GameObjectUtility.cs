using System.Text.RegularExpressions;
using UnityEngine;

public static class GameObjectUtility
{
    /// <summary>
    /// Depth-first search from root (itself included) for a name matching regex; null if none.
    /// </summary>
    public static Transform FindNameRecursively(Transform root, string regex)
    {
        if (Regex.IsMatch(root.name, regex))
        {
            return root;
        }
        foreach (Transform child in root)
        {
            Transform found = FindNameRecursively(child, regex);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
