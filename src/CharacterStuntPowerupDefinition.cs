using System;
using Rowan.Powerups;
using UnityEngine;

/// <summary>
/// The stunt powerup of a character and its icon.
/// </summary>
[Serializable]
public class CharacterStuntPowerupDefinition
{
    public PowerupType powerup;
    public Sprite sprite;
}
