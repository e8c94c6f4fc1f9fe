/*
 * Shows one titled stat as a row of star icons; SetType records the mode and makes the star row
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterStatItem : MonoBehaviour
{
    [SerializeField] private Text title;
    [SerializeField] private CharacterStatStar[] stars;
    [SerializeField] private GameObject starsRoot;

    private CharacterStatMode _type;

    public void SetType(CharacterStatMode type)
    {
        _type = type;
        starsRoot.gameObject.SetActive(true);
    }

    public void SetStat(string title, int starCount)
    {
        this.title.text = title;

        for (int i = 0; i < stars.Length; i++)
        {
            // Stars fill from the left: with starCount 3, indexes 0 to 2 light up and the rest go
            // empty, and any count above the array length lights all of them.
            stars[i].SetEnabled(i < starCount);
        }
    }
}
