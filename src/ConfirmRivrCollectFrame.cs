/*
 * Asks the player to confirm collecting pending coin earnings, showing the amount truncated to a
 * whole number; on confirm it hands off to the post-game frame, then closes.
 */
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRivrCollectFrame : ScalingFrame
{
	[SerializeField]
	private Text messageText;

	private void Start()
	{
		messageText.text = Localizer.GetFormattedText("post.rivrconfirm", ((int)SingletonBehaviour<RivrDataManager>.Instance.GetCoinsToCollect()).ToString());
	}

	public override void DidPressAndroidBack()
	{
		if (isFocused)
		{
			base.DidPressAndroidBack();
			DidPressBack();
		}
	}

	public void DidPressCollect()
	{
		SingletonBehaviour<GameManager>.Instance.postGameFrame.ConfirmedCollectRivrEarnings();
		DidPressBack();
	}

}
