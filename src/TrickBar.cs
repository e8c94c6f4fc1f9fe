using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stunt combo bar floating by the boat, with the character's stunt powerup icon.
/// </summary>
public class TrickBar : MonoBehaviour
{
    public Image powerImage;
    public Image fillImage;

    public void SetPowerImage(Sprite sprite)
    {
        powerImage.sprite = sprite;
    }

    /// <summary>
    /// Fills the bar to percent (0 to 100).
    /// </summary>
    public void SetValue(float percent)
    {
        fillImage.fillAmount = percent / 100f;
    }
}
