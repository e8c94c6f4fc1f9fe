/*
 * Shows upgrade progress as an Image fill plus a "current/max" label, or sets the fill alone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A filled bar with a "current/max" label.</summary>
public class RivrUpgradeProgressBar : MonoBehaviour
{
    [SerializeField] private Image fillImage;
    [SerializeField] private Text progressText;

    public void SetProgress(int current, int max)
    {
        progressText.text = current + "/" + max;
        // The float cast avoids integer division: 3 of 4 fills 0.75, not 0.
        SetProgressBarFill((float)current / max);
    }

    public void SetProgressBarFill(float fill)
    {
        fillImage.fillAmount = fill;
    }
}
