/*
 * Handles in-game pause input: the pause button, and Android back while this frame is focused,
 * open the pause frame and pause the game.
 */
using UnityEngine;
using NorriZo;
using Lanretor;
using Lanretor.UI;
using Lanretor.Util;

public class GameFrame : Frame
{
    /// <summary>
    /// Android back tries to pause only while this frame has focus.
    /// </summary>
    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressPause();
        }
    }

    public void DidPressPause()
    {
        // Nothing happens if the game is already paused, or while the initial tutorial runs unless
        // the tutorial's testMode is on.
        if (!SingletonBehaviour<GameManager>.Instance.IsPaused)
        {
            bool testMode = SingletonBehaviour<Tutorial.TutorialManager>.Instance.testMode;
            if (!GameDataManager.Instance.IsInitialTutorialActive || testMode)
            {
                RMFrameManager.Instance.ShowPauseFrame();
                SingletonBehaviour<GameManager>.Instance.PauseGame(true);
            }
        }
    }
}
