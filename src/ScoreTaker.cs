/*
 * Saves the screen region between two corner markers as an image, after a flash and a shutter
 * sound. TakeScreenshot sets the score text and stores the callback. The coroutine then hands the
 * region to the ImageSaver, whose completion calls DidSaveScreenshot to pass the filename on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Audio;
using UnityEngine;
using UnityEngine.UI;

public class ScoreTaker : MonoBehaviour
{
    [SerializeField]
    private Text _scoreText;

	[SerializeField]
	private Text _highScoreText;

    [SerializeField]
    private RectTransform botLeftTransform;

    [SerializeField]
    private RectTransform topRightTransform;

    [SerializeField]
    private ImageSaver _saver;

    [SerializeField]
    private Animator _flashAnimator;

    Action<string> _callback;

    public void TakeScreenshot(string score, Action<string> callback)
    {
        _scoreText.text = score;

        // Only one callback is kept. A second call before the save finishes replaces it, and it
        // must not be null when DidSaveScreenshot runs.
        _callback = callback;

        StartCoroutine(AnimateScreenshot());
    }

    private IEnumerator AnimateScreenshot()
    {
        yield return new WaitForEndOfFrame();

        _flashAnimator.SetTrigger("Flash");

        AudioManager.Instance.PlaySFX(AudioId.CameraShutter);

        // This is a realtime wait, so it still passes when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(.5f);

        Camera cam = GetComponentInParent<Canvas>().worldCamera;

        Vector3 botleftSPos = cam.WorldToScreenPoint(botLeftTransform.position);
        Vector3 topRightSPos = cam.WorldToScreenPoint(topRightTransform.position);

        Debug.Log("BL: " + botleftSPos);
        Debug.Log("TR: " + topRightSPos);

        Vector2 difference = new Vector2(topRightSPos.x - botleftSPos.x, topRightSPos.y - botleftSPos.y);

        // Corners at screen (100, 200) and (500, 800) give a 400 by 600 rect anchored at the
        // bottom-left corner.
        Rect rect = new Rect(botleftSPos.x, botleftSPos.y, difference.x, difference.y);

        _saver.TakeScreenshot("postgame_score_" + DateTime.Now.ToString("MM-dd-yy_HH-mm-ss"), rect, DidSaveScreenshot);
    }

    public void DidSaveScreenshot(string filename)
    {
        _callback.Invoke(filename);
    }
}
