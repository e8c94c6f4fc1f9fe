/*
 * Asks the player to confirm a data reset. Each time it is shown, the real yes button stays hidden
 * for a five-second countdown, shown on a disabled placeholder button, and then the real button
 * replaces it. Confirming resets the new-skin flags and then the player data.
 */
using System.Collections;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

public class ResetDataModal : ScalingFrame
{
    [SerializeField]
    Text message;

    [SerializeField]
	Text disabledYesButtonLabel;

	[SerializeField]
	GameObject yesButton, disabledYesButton;

	int countdown;

    protected override void DidShow()
    {
        base.DidShow();
        disabledYesButton.gameObject.SetActive(true);
        yesButton.gameObject.SetActive(false);
        // The countdown restarts at 5 on every show, so reopening the modal always waits the full
        // time.
        this.countdown = 5;
        StartCoroutine(StartYesButtonCountdown());
    }

    public override void DidPressBack()
    {
        base.DidPressBack();
        // Stops the countdown so that a closed modal does not swap its buttons later.
        StopAllCoroutines();

    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();

            DidPressBack();
        }
    }

    public void DidPressConfirm()
    {
		SingletonBehaviour<PlayerDataManager>.Instance.ResetNewSkinFlags();
        SingletonBehaviour<PlayerDataManager>.Instance.ResetData();
    }

	IEnumerator StartYesButtonCountdown()
    {
		while(this.countdown > 0)
		{
			// The label reads the localized yes text followed by the seconds left, e.g. "Yes(5)"
			// down to "Yes(1)". After five one-second waits the loop ends.
			this.disabledYesButtonLabel.text = string.Format("{0}({1})", Localizer.GetText("button.yes"), this.countdown);
			yield return new WaitForSeconds(1f);
			this.countdown--;
		}

		this.disabledYesButton.gameObject.SetActive(false);
		this.yesButton.gameObject.SetActive(true);
	}
}
