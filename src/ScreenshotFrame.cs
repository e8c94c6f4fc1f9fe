using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;

/// <summary>
/// Shown in screenshot mode: the shutter button takes the photo through GameManager, adds it as a
/// Rivr post of the boat's character and resumes the run with a countdown. Back does not close it,
/// since the game leaves screenshot mode only through the photo.
/// </summary>
public class ScreenshotFrame : Lanretor.UI.Frame
{
    [SerializeField] private Button shutterButton;

    public void DidPressTakePhoto()
    {
        shutterButton.interactable = false;
        GameManager gameManager = SingletonBehaviour<GameManager>.Instance;
        string key = gameManager.boat.boatKey;
        gameManager.TakeScreenshot(new Rect(0, 0, Screen.width, Screen.height), imageKey =>
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddRivrPost(key, imageKey);
            gameManager.ResumeAfterScreenshot();
        });
    }
}
