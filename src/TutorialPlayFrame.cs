/*
 * Handles the tutorial play button: it disables the button and, after 0.1 seconds, starts the
 * intro and hides all frames.
 */
using Lanretor.UI;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPlayFrame : Frame
{
    public Button playButton;

    public void DidPressPlay()
    {
        playButton.interactable = false;
        // Cancelling first keeps at most one close pending.
        CancelInvoke("CloseMenu");
        Invoke("CloseMenu", 0.1f);
    }

    void CloseMenu()
    {
        SingletonBehaviour<GameManager>.Instance.PlayIntro();
        RowanMcpaddles.RMFrameManager.Instance.HideAll(true);
    }
}
