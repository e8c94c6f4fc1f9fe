/*
 * Swaps a star between its full and empty image, keeping exactly one of the two active.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatStar : MonoBehaviour
{
    [SerializeField] private Image emptyImage;
    [SerializeField] private Image fullImage;

    public void SetEnabled(bool isEnabled)
    {
        fullImage.gameObject.SetActive(isEnabled);
        emptyImage.gameObject.SetActive(!isEnabled);
    }
}
