/*
 * A generic message modal. SetData fills both texts and stores a redirect option and key, and
 * these decide what confirm and back do. The options "characterselect", "inapp" and "adfailed"
 * redirect; any other value, including none, just closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;
using Lanretor.PlayFab;

public class BasicModalFrame : ScalingFrame
{
    public Text mainText;
    public Text buttonText;

    private string redirectOption;
    private string redirectKey;

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public override void DidPressBack()
    {
        // For "adfailed", back shows the results instead of closing the modal.
        if (redirectOption == "adfailed")
        {
            SingletonBehaviour<GameManager>.Instance.ShowResultsEvent();
        } 
        else
        {
            base.DidPressBack();
        }
    }

    public void SetData(string mainText, string buttonText, string redirectOption, string redirectKey = "")
    {
        this.mainText.text = mainText;
        this.buttonText.text = buttonText;
        this.redirectOption = redirectOption;
        this.redirectKey = redirectKey;
    }

    public void DidPressConfirm()
    {
        if (this.redirectOption == "characterselect")
        {
            // The key becomes the store's current character before the frames return to the main
            // menu and character select opens.
            SingletonBehaviour<GameManager>.Instance.currentStoreCharacter = this.redirectKey;
            RowanMcpaddles.RMFrameManager.Instance.HideToIdentifier("mainmenu");
            RowanMcpaddles.RMFrameManager.Instance.ShowCharacterSelect();
            RMAnalyticsHelper.OnUIInteraction(UILocation.CharacterSelection.ToString(), false, 0);
        }
        else if (this.redirectOption == "inapp")
        {
            // The modal closes first, so the in-app frame opens in its place.
            DidPressBack();
            RowanMcpaddles.RMFrameManager.Instance.ShowInAppFrame();
        } 
        else if (redirectOption == "adfailed")
        {
            SingletonBehaviour<GameManager>.Instance.ShowResultsEvent();
        }
        else
        {
            DidPressBack();
        }
    }
}
