/*
 * Popup that offers a rewarded video in exchange for bonus followers for one character. Start
 * shows the watch panel and logs the prompt. DidPressWatchAd opens the loading screen and requests
 * the ad. The ad manager's close and failure events, subscribed while the popup is enabled,
 * replace the panel with a result message. A completed view computes, grants and saves the reward,
 * and leaving without accepting logs a decline. SetData must run first so characterKey is set.
 */
using UnityEngine;
using UnityEngine.UI;
using NorriZo;
using Lanretor.Util;
using System;
using Lanretor.Ads;

public class WatchAdFollowersFrame : ScalingFrame
{
    public GameObject watchPanel;
    public Text resultText;

    private string characterKey;
    private int addedFollowers;

    /// <summary>
    /// Set when the player asks for the ad and checked on back, so only a prompt that was never
    /// accepted counts as declined.
    /// </summary>
    bool adAccepted = false;

    private void OnEnable()
    {
        SingletonBehaviour<DeltaDNAAdManager>.Instance.ClosedRewardedVideoAd += WatchAdSuccess;
        SingletonBehaviour<DeltaDNAAdManager>.Instance.FailedToShowRewardedVideoAd += WatchAdFail;
    }

    private void OnDisable()
    {
        DeltaDNAAdManager instance = SingletonBehaviour<DeltaDNAAdManager>.Instance;
        // The null check lets the frame disable even when no ad manager instance is available.
        if (instance != null)
        {
            instance.ClosedRewardedVideoAd -= WatchAdSuccess;
            instance.FailedToShowRewardedVideoAd -= WatchAdFail;
        }
    }

    private void Start()
    {
        watchPanel.SetActive(true);
        resultText.gameObject.SetActive(false);

        RMAnalyticsHelper.OnRewardedAdPrompted(RewardedAdType.BonusFollowers, RewardedAdLocation.Rivr);

        adAccepted = false;
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
			base.DidPressAndroidBack();
			// The Android key acts only while focused, and then also runs this class's
			// DidPressBack for the decline check.
			this.DidPressBack();
		}
	}

    public override void DidPressBack()
    {
        if (!adAccepted)
        {
            RMAnalyticsHelper.OnRewardedAdDeclined(RewardedAdType.BonusFollowers, RewardedAdLocation.Rivr);
        }

        base.DidPressBack();
    }

    public void SetData(string key, int followers)
    {
        characterKey = key;
    }

    public void DidPressWatchAd()
    {
        RMFrameManager.Instance.ShowLoadingScreen();
        SingletonBehaviour<DeltaDNAAdManager>.Instance.ShowRewardedVideoAd();

        adAccepted = true;
    }

    private void WatchAdSuccess(bool completed)
    {
        if (completed)
        {
            SingletonBehaviour<PlayerDataManager>.Instance.AddRewardedAdsViewCount();
            RMAnalyticsHelper.OnRewardedAdShown(0, RewardedAdType.BonusFollowers, RewardedAdLocation.Rivr);

            watchPanel.SetActive(false);
            resultText.gameObject.SetActive(true);

            int maxFollowers = (int)SingletonBehaviour<RivrDataManager>.Instance.rivrUpgradeList.baseMaxFollowers +
                (int)SingletonBehaviour<RivrDataManager>.Instance.GetBonusFollowerLimit(characterKey);

            // The reward is 5% of the character's follower cap, truncated. A cap of 1200 gives 60,
            // and any cap under 20 gives 0.
            addedFollowers = (int)(maxFollowers * 0.05f);

            resultText.text = Localizer.GetFormattedText("ads.watch.gainfollowers", addedFollowers.ToString());
            SingletonBehaviour<RivrDataManager>.Instance.AddFollowersForKey(characterKey, addedFollowers);

            SingletonBehaviour<PlayerDataManager>.Instance.SetLastWatchedAdDateForKey(characterKey, DateTime.Now);
            // Save comes last so it keeps the view count and ad date written just above.
            SingletonBehaviour<PlayerDataManager>.Instance.Save();
        }
        else
        {
            WatchAdFail();
        }

        // Runs after either branch and closes the loading screen opened by DidPressWatchAd.
        RMFrameManager.Instance.HideLoadingScreen();
    }

    private void WatchAdFail()
    {
        watchPanel.SetActive(false);
        resultText.gameObject.SetActive(true);
        resultText.text = Localizer.GetText("ads.watch.unavailable");

        RMFrameManager.Instance.HideLoadingScreen();
    }

    private void WatchAdFail(string errorMessage)
    {
        // This overload matches the failure event's string signature and ignores the message.
        WatchAdFail();
    }
}
