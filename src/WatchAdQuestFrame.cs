/*
 * Popup that offers a rewarded video for an extra quest. Start shows the watch panel and logs the
 * prompt, and the ad manager's close and failure events are handled while the popup is enabled. A
 * completed view grants a new quest and closes the frame. A failure shows the unavailable message.
 * Leaving before accepting logs a decline.
 */
using Lanretor.Ads;
using Lanretor.Util;
using NorriZo;
using UnityEngine;

public class WatchAdQuestFrame : ScalingFrame
{
    public GameObject watchPanel;
    public GameObject successPanel;

    public UnityEngine.UI.Text resultText;

    bool adAccepted = false;

    private void OnEnable()
    {
        SingletonBehaviour<DeltaDNAAdManager>.Instance.ClosedRewardedVideoAd += WatchAdSuccess;
        SingletonBehaviour<DeltaDNAAdManager>.Instance.FailedToShowRewardedVideoAd += WatchAdFail;
    }

    private void OnDisable()
    {
        DeltaDNAAdManager instance = SingletonBehaviour<DeltaDNAAdManager>.Instance;
        if (instance != null)
        {
            instance.ClosedRewardedVideoAd -= WatchAdSuccess;
            instance.FailedToShowRewardedVideoAd -= WatchAdFail;
        }
    }

    private void Start()
    {
        watchPanel.SetActive(true);
        successPanel.SetActive(false);

        RMAnalyticsHelper.OnRewardedAdPrompted(RewardedAdType.NewQuest, RewardedAdLocation.Quests);

        adAccepted = false;
    }

    public void DidPressWatchAd()
    {
        RMFrameManager.Instance.ShowLoadingScreen();
        SingletonBehaviour<DeltaDNAAdManager>.Instance.ShowRewardedVideoAd();

        adAccepted = true;
    }

    public override void DidPressBack()
    {
        if (!adAccepted)
        {
            RMAnalyticsHelper.OnRewardedAdDeclined(RewardedAdType.NewQuest, RewardedAdLocation.Quests);
        }

        base.DidPressBack();
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
			base.DidPressAndroidBack();
			// The Android key acts only while focused, and then also runs the decline check.
			this.DidPressBack();
		}
	}

    private void WatchAdSuccess(bool completed)
    {
        if (completed)
        {
            SingletonBehaviour<PlayerDataManager>.Instance.AddRewardedAdsViewCount();
            RMAnalyticsHelper.OnRewardedAdShown(0, RewardedAdType.NewQuest, RewardedAdLocation.Quests);

            SingletonBehaviour<Stats.StatManager>.Instance.AddNewQuest();
			// Calls the base method directly, closing the frame without this class's decline
			// check.
			base.DidPressBack();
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
        // The success panel also holds the failure message.
        successPanel.SetActive(true);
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
