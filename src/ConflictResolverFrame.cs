/*
 * Shows a two-button modal whose texts and result callback come from ShowModal. Either button
 * reports its choice through the callback, then hides the current frame.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriZo;
using Lanretor;
using DG.Tweening;

public class ConflictResolverFrame : ScalingFrame
{
    public delegate void Callback(bool didConfirm);

    public Text title;
    public Text desc;
    public Text okButtonText;
    public Text cancelButtonText;

    protected Callback callback;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Must run before either button is pressed, since both buttons invoke the stored callback.
    /// </summary>
    public void ShowModal(string title, string desc, string okButtonText, string cancelButtonText, Callback callback)
    {
        this.title.text = title;
        this.desc.text = desc;
        this.okButtonText.text = okButtonText;
        this.cancelButtonText.text = cancelButtonText;

        this.callback = callback;
    }

    public void HideModal()
    {
        RMFrameManager.Instance.HideCurrent();
    }

    public void DidConfirm()
    {
        callback(true);
        HideModal();
    }

    public void DidCancel()
    {
        callback(false);
        HideModal();
    }
}
