/*
 * Flashes an Image green for tapDuration, then red for tapSpacing, in an endless coroutine started
 * and stopped from the context menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TapTester : MonoBehaviour
{
    public Coroutine routine;
    public GameManager manager;
    public Image image;

    [ContextMenu("Start Test")]
    public void StartRoutine()
    {
        // Stops any earlier run first, so only one loop alternates the colors.
        if(routine != null)
        {
            StopCoroutine(routine);
        }

        routine = StartCoroutine(StartTesting());
    }

    [ContextMenu("Stop Test")]
    public void StopRoutine()
    {
        if(routine != null)
        {
            StopCoroutine(routine);
        }
    }

    public float tapSpacing = 0.1f;
    public float tapDuration = 0.1f;

    /// <summary>
    /// Never ends by itself; the durations are read again each cycle, so inspector changes apply on
    /// the next flash.
    /// </summary>
    public IEnumerator StartTesting()
    {
        while(true)
        {
            image.color = Color.green;
            yield return new WaitForSeconds(tapDuration);
            image.color = Color.red;
            yield return new WaitForSeconds(tapSpacing);
        }
    }
}
