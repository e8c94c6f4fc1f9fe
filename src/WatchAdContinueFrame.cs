/*
 * Continue-run offer: pressing watch shows the loading screen and treats the player's online state
 * as the ad result. Success sets the post-game ad flag, invokes OnSuccess listeners and hides the
 * frame; failure shows the result text. Back logs a decline, runs the base back and then invokes
 * OnFail listeners.
 */
using RowanMcpaddles;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Ads;
using Lanretor.Util;
using STILL_FIGHTING_JUSTIN;
using System;
using Lanretor.PlayFab;
using Lanretor.Events;

public class WatchAdContinueFrame : ScalingFrame
{
    [SerializeField] private GameObject watchPanel;
	[SerializeField] private Text resultText;

    private Action _onSuccess;
    private Action _onFail;

    /// <summary>
    /// Removing before adding keeps each handler subscribed at most once, so subscribing again does
    /// not make it run twice.
    /// </summary>
    public event Action OnSuccess
    {
        add
        {
            _onSuccess -= value;
            _onSuccess += value;
        }
        remove { _onSuccess -= value; }
    }

    public event Action OnFail
    {
        add
        {
            _onFail -= value;
            _onFail += value;
        }
        remove { _onFail -= value; }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    void Start()
	{
		watchPanel.SetActive (true);
		resultText.gameObject.SetActive (false);
		RMAnalyticsHelper.OnRewardedAdPrompted (RewardedAdType.Continue, RewardedAdLocation.RunContinue);
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

	public void DidPressWatchAd()
	{
        RMFrameManager.Instance.ShowLoadingScreen();
        // No video is requested here; being online alone counts as a completed watch.
        WatchAdSuccess(PlayFabSyncManager.Instance.IsOnline());
    }

	private void WatchAdSuccess(bool completed)
	{
        if (completed)
        {
            GameDataManager.Instance.didWatchAdsOnPostGame = true;
            watchPanel.SetActive(false);
            resultText.gameObject.SetActive(false);
            // Listeners run before the frame is hidden.
            _onSuccess();
            RMFrameManager.Instance.HideCurrent(true);
        }
        else
        {
            WatchAdFail();
        }
        RMFrameManager.Instance.HideLoadingScreen();
    }

    private void WatchAdFail()
    {
        watchPanel.SetActive(false);
        resultText.gameObject.SetActive(true);
        RMFrameManager.Instance.HideLoadingScreen();
    }

    private void WatchAdFail(string errorMessage)
    {
        Debug.LogErrorFormat("Failed running Ad: {0}", errorMessage);
        WatchAdFail();
    }

    public override void DidPressBack()
    {
        RMAnalyticsHelper.OnRewardedAdDeclined(RewardedAdType.Continue, RewardedAdLocation.RunContinue);
        base.DidPressBack();
        // OnFail fires after the base back handling and only from the back path, not from a failed
        // watch.
        _onFail();
    }

}
