/*
 * Two-button confirmation modal: ShowModal sets the texts and stores one callback, and each button
 * closes the frame before reporting true for confirm or false for cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Audio;

public class TwoButtonModalFrame : ScalingFrame
{
    public delegate void Callback(bool didConfirm);

    public Text desc;
	public Text okButtonText;
	public Text cancelButtonText;

	protected Callback callback;

    public void ShowModal(string desc, string okButtonText, string cancelButtonText, Callback callback)
    {
        this.desc.text = desc;
		this.okButtonText.text = okButtonText;
		this.cancelButtonText.text = cancelButtonText;
        this.callback = callback;
    }

    public void DidConfirm()
    {
      	// The frame is closed first, so the callback runs after the back handling; ShowModal must
      	// have set a callback before either button is pressed.
      	DidPressBack();
		callback(true);
    }

    public void DidCancel()
    {
        DidPressBack();
		callback(false);
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            // The hardware back closes through DidPressBack alone, so the callback is not called.
            DidPressBack();
        }
    }

    public override void DidPressBack()
    {
        base.DidPressBack();
    }
}
