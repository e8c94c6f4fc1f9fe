/*
 * Shows a purchase failure message set through SetText, and closes on Android back only while
 * focused.
 */
using UnityEngine;
using UnityEngine.UI;
public class PurchaseFailedFrame : ScalingFrame
{
	public Text message;

	public void SetText(string text)
	{
		message.text = text;
	}

	public override void DidPressAndroidBack()
	{
		if(isFocused)
		{
			base.DidPressAndroidBack();

			DidPressBack();
		}
	}
}
