using System;

/// <summary>
/// A character and one of its skins, by key.
/// </summary>
[Serializable]
public class CharacterSkinItem
{
    public string characterKey;
    public string skinKey;
}
