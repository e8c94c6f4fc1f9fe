/*
 * SetData reads the character's default skin stats and compares four of them with a fresh
 * SkinStats. Each ratio becomes a row of 1 to 5 stars.
 */
using UnityEngine;
using Characters;

/// <summary>
/// Star rows for a character's default skin stats: 3 stars match the default SkinStats values,
/// 1 to 5 stars in all.
/// </summary>
public class CharacterStatsFrame : ScalingFrame
{
    [SerializeField] private CharacterStatItem speedItem;
    [SerializeField] private CharacterStatItem turnItem;
    [SerializeField] private CharacterStatItem jumpItem;
    [SerializeField] private CharacterStatItem scoreItem;

    public void SetData(CharacterData data)
    {
        SkinStats stats = data.CharacterStatsForKey("default");
        SkinStats reference = new SkinStats();
        SetRow(speedItem, "stats.speed", stats.minimumSpeed, reference.minimumSpeed);
        SetRow(turnItem, "stats.turn", stats.groundRotationSpeed, reference.groundRotationSpeed);
        SetRow(jumpItem, "stats.jump", stats.jumpForce, reference.jumpForce);
        SetRow(scoreItem, "stats.score", stats.scoreScale, reference.scoreScale);
    }

    void SetRow(CharacterStatItem item, string titleKey, float value, float reference)
    {
        // Stars = round(3 × value / reference), clamped to 1 to 5. Twice the default gives 6,
        // clamped to 5; half gives round(1.5) = 2; a third gives 1.
        item.SetStat(Localizer.GetText(titleKey), Mathf.Clamp(Mathf.RoundToInt(3f * value / reference), 1, 5));
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            DidPressBack();
        }
    }
}
