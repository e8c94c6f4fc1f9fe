/*
 * Shows a gift notice. ShowModal fills in the texts and stores the gift and a callback. DidConfirm
 * hands the gift to that callback and then closes the frame through DidPressBack. ShowModal must
 * have set the callback before DidConfirm runs, because DidConfirm calls it directly.
 */
using UnityEngine;
using Lanretor.PlayFab;
using UnityEngine.UI;

public class ReceiveGiftFrame : ScalingFrame {

    public Text title;
    public Text desc;
    public Text okButtonText;
    public PlayFabGift gift;

    protected Callback callback;
    
    public delegate void Callback(PlayFabGift gift);

    void Start ()
    {
    }
	
	void Update () {
    }
    public void ShowModal(string title, string desc, string okButtonText, PlayFabGift gift, Callback callback)
    {
        this.title.text = title;
        this.desc.text = desc;
        this.okButtonText.text = okButtonText;
        this.callback = callback;
        this.gift = gift;
    }

    public void HideModal()
    {
        DidPressBack();
    }

    public void DidConfirm()
    {
        callback(gift);
        HideModal();
    }
}
