/*
 * Post-run offer of bonus coins for watching a rewarded video. SetData derives the bonus from the
 * run's coins, and the watch button shows the loading screen and asks the ad manager for a video.
 * The ad manager's closed and failed events, hooked only while the frame is enabled, land in
 * WatchAdSuccess or WatchAdFail. Success credits the coins and updates daily view counts and the
 * post-game frame; failure shows an unavailable message and disables ads there.
 */
using Common.Audio;
using RowanMcpaddles;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Ads;
using Lanretor.Util;
using STILL_FIGHTING_JUSTIN;
using Lanretor.Events;

public class WatchAdCoinsFrame : ScalingFrame
{
	public GameObject watchPanel;
	public Text coinsScoredText;
	public Text resultText;

	private int coinsScored;
	private int coinsAdded;
    /// <summary>
    /// Set when the watch button is pressed; DidPressBack logs a decline only while it is still
    /// false.
    /// </summary>
    private bool adAccepted;

    private void OnEnable()
    {
        DeltaDNAAdManager.Instance.ClosedRewardedVideoAd += WatchAdSuccess;
        DeltaDNAAdManager.Instance.FailedToShowRewardedVideoAd += WatchAdFail;
    }

    private void OnDisable()
    {
        DeltaDNAAdManager mgr = DeltaDNAAdManager.Instance;
        if (mgr != null)
        {
            mgr.ClosedRewardedVideoAd -= WatchAdSuccess;
            mgr.FailedToShowRewardedVideoAd -= WatchAdFail;
        }
    }

    void Start()
    {
		watchPanel.SetActive (true);
		resultText.gameObject.SetActive (false);

		RMAnalyticsHelper.OnRewardedAdPrompted (RewardedAdType.BonusCoins, RewardedAdLocation.RunResults);
        adAccepted = false;
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public void SetData(int coins)
    {
		if (PlayerDataManager.Instance.IsCoinMultiplierBought ()) {
			// The bonus is half of coinsScored, which is the coins doubled when the multiplier is
			// bought. Example: 30 coins give 15 without the multiplier and 30 with it; odd counts
			// round down, so 31 gives 15.
			coinsScored = coins * 2;
		} else {
			coinsScored = coins;
		}

		coinsAdded = coinsScored / 2;

		coinsScoredText.text = Localizer.GetFormattedText("ads.watch.gains", coinsAdded.ToString());
    }

	public void DidPressWatchAd()
	{
        GameManager.Instance.postGameFrame.SetVideoButtonActivity(false);
        RMFrameManager.Instance.ShowLoadingScreen();
		DeltaDNAAdManager.Instance.ShowRewardedVideoAd();
        adAccepted = true;
	}

	private void WatchAdSuccess(bool completed)
	{
        if (completed)
        {
            PlayerDataManager.Instance.AddRewardedAdsViewCount();
            GameDataManager.Instance.didWatchAdsOnPostGame = true;
            // Uses up one of today's post-game ad views.
            PlayerDataManager.Instance.SetDailyPostGameAdViews(PlayerDataManager.Instance.GetDailyPostGameAdViews() - 1);
            RMAnalyticsHelper.OnRewardedAdShown(coinsAdded, RewardedAdType.BonusCoins, RewardedAdLocation.RunResults);
            watchPanel.SetActive(false);
            resultText.gameObject.SetActive(true);
            // Records the coins held before the credit and the amount for the post-game frame;
            // with the multiplier only half is reported, so coinsAdded 30 sets coinsToAdd 15 while
            // 30 are still credited.
            GameManager.Instance.coinsBeforeRun = (int)PlayerDataManager.Instance.SaveData.PlayerInfo.Resources.Coins;
            if (PlayerDataManager.Instance.IsCoinMultiplierBought())
            {
                GameManager.Instance.coinsToAdd = coinsAdded / 2;
            }
            else
            {
                GameManager.Instance.coinsToAdd = coinsAdded;
            }
            PlayerDataManager.Instance.AddCoins(coinsAdded, 0f);
            resultText.text = Localizer.GetFormattedText("ads.watch.coins.earnedmore", coinsAdded.ToString());
            GameManager.Instance.postGameFrame.SetAdsButton(PostGameFrame.AdWatchStatus.Success, Localizer.GetText("post.ads.thanks"));
            GameManager.Instance.postGameFrame.UpdateCoinsText();
        }
        else
        {
            // A closed video that did not complete is treated as a failure.
            WatchAdFail();
        }
        // The loading screen opened by DidPressWatchAd is hidden on every outcome.
        RMFrameManager.Instance.HideLoadingScreen();
    }

	private void WatchAdFail()
	{
		watchPanel.SetActive(false);
		resultText.gameObject.SetActive(true);
		resultText.text = Localizer.GetText("ads.watch.unavailable");
        GameManager.Instance.postGameFrame.SetAdsButton(PostGameFrame.AdWatchStatus.Error, Localizer.GetText("post.ads.unavailable"));
        GameManager.Instance.postGameFrame.DisableWatchAds();
        RMFrameManager.Instance.HideLoadingScreen();
    }

    /// <summary>
    /// Matches the failure event's string signature and drops the message.
    /// </summary>
    private void WatchAdFail(string errorMessage)
    {
        WatchAdFail();
    }

    public override void DidPressBack()
    {
        if (!adAccepted)
        {
            RMAnalyticsHelper.OnRewardedAdDeclined(RewardedAdType.BonusCoins, RewardedAdLocation.RunResults);
        }
        base.DidPressBack();
    }

}
