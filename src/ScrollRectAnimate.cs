/*
 * Eases scrollRect's vertical position linearly from where it is to the top (1) over duration
 * seconds of unscaled time, so it still moves while timeScale is 0; a new call stops the running
 * scroll first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Scrolls a vertical list back to the top over a short, unscaled time.</summary>
public class ScrollRectAnimate : MonoBehaviour
{
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float duration = 0.3f;

    public void ScrollUpAnimate()
    {
        StopAllCoroutines();
        StartCoroutine(ScrollUp());
    }

    IEnumerator ScrollUp()
    {
        float start = scrollRect.verticalNormalizedPosition;
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(start, 1f, t / duration);
            yield return null;
        }
        // The loop ends before t reaches duration, so this snaps exactly to the top.
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
