/*
 * An asset listing, per powerup type, the icon for a character's stunt powerup.
 */
using System.Collections.Generic;
using Rowan.Powerups;
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterStuntPowerupList", menuName = "Lanretor/Characters/Stunt Powerup List")]
public class CharacterStuntPowerupList : ScriptableObject
{
    public List<CharacterStuntPowerupDefinition> definitions = new List<CharacterStuntPowerupDefinition>();

    /// <summary>
    /// Null when the powerup has no definition.
    /// </summary>
    public CharacterStuntPowerupDefinition DefinitionForPowerup(PowerupType powerup)
    {
        // Find returns the first match, so any later entry for the same powerup is never used.
        return definitions.Find(d => d.powerup == powerup);
    }
}
