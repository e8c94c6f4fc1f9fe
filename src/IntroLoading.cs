/*
 * Loads the "Game" scene in the background and shows its progress on a fill meter and a text
 * label. Start zeroes the meter and runs LoadRoutine. That routine polls the load each frame and
 * holds scene activation back until progress reaches 0.9, where a held load stops, and then
 * releases it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroLoading : MonoBehaviour
{
    private string loadProgress = "Loading...";

    private Coroutine routine;

    public Image loadingMeter;

    public Text loadingText;

    private string lastLoadProgress;

    private float fakeProgress;

    void Start()
    {
        loadingMeter.fillAmount = 0f;
        StartCoroutine(LoadRoutine());
    }

    IEnumerator LoadRoutine()
    {
        AsyncOperation op = SceneManager.LoadSceneAsync("Game");
        op.allowSceneActivation = false;

        while (!op.isDone)
        {
            // Below 0.9 the scene is still loading. Progress 0.456 shows as "Loading: 46%" with a
            // 0.456 fill.
            if (op.progress < 0.9f)
            {
                loadProgress = "Loading: " + (op.progress * 100).ToString("F0") + "%";
                loadingMeter.fillAmount = op.progress;
            }
            else
            {
                op.allowSceneActivation = true;
                loadProgress = "Loading: " + (op.progress * 100).ToString("F0") + "%";
                loadingMeter.fillAmount = op.progress;
            }

            // The label and log change only when the rounded text changes.
            if (lastLoadProgress != loadProgress)
            {
                lastLoadProgress = loadProgress;
                Debug.Log(loadProgress);
                loadingText.text = loadProgress;
            }

            yield return null;
        }
        Debug.Log(loadProgress);
    }
}
