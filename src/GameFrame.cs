using UnityEngine;
using NorriZo;
using Lanretor;
using Lanretor.UI;
using Lanretor.Util;

public class GameFrame : Frame
{
    /// <summary>
    /// Android back always tries to pause, with no focus check.
    /// </summary>
    public override void DidPressAndroidBack()
    {
        base.DidPressAndroidBack();
        DidPressPause();
    }

    public void DidPressPause()
    {
        if (!SingletonBehaviour<GameManager>.Instance.IsPaused)
        {
            bool p = SingletonBehaviour<Tutorial.TutorialManager>.Instance.testMode;
            // Pausing is blocked during the initial tutorial unless the tutorial test mode is on.
            if (!GameDataManager.Instance.IsInitialTutorialActive || p)
            {
                RMFrameManager.Instance.ShowPauseFrame();
                SingletonBehaviour<GameManager>.Instance.PauseGame(true);
            }
        }
    }
}
