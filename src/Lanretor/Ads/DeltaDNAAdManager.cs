/*
 * Shows DeltaDNA ads on request and passes each ad's own callbacks on as this manager's events.
 * Each call creates a new ad object and attaches handlers to it before Show, so the events fire
 * for that showing. Listeners subscribe once to the manager and never touch DeltaDNA types.
 */
using System;
using DeltaDNA;
using Lanretor.Util;

namespace Lanretor.Ads
{
    /// <summary>
    /// Shows DeltaDNA interstitial and rewarded ads and reports how each went through its events.
    /// </summary>
    public class DeltaDNAAdManager : SingletonBehaviour<DeltaDNAAdManager>
    {
        public event Action ShowedInterstitialAd;
        public event Action ClosedInterstitialAd;
        public event Action<string> FailedToCreateInterstitialAd;
        public event Action<string> FailedToShowInterstitialAd;
        /// <summary>
        /// The bool tells whether the ad was watched to the end.
        /// </summary>
        public event Action<bool> ClosedRewardedVideoAd;
        public event Action<string> FailedToShowRewardedVideoAd;

        public void ShowInterstitialAd()
        {
            InterstitialAd ad = InterstitialAd.Create();
            // A null ad means none can be made now: the failure event fires and nothing is shown.
            if (ad == null)
            {
                FailedToCreateInterstitialAd?.Invoke("Interstitial ad could not be created");
                return;
            }
            // Handlers go on before Show so that an open, failure or close raised while showing
            // still reaches the manager's events.
            ad.OnInterstitialAdOpened += () => ShowedInterstitialAd?.Invoke();
            ad.OnInterstitialAdFailedToOpen += error => FailedToShowInterstitialAd?.Invoke(error);
            ad.OnInterstitialAdClosed += () => ClosedInterstitialAd?.Invoke();
            ad.Show();
        }

        public void ShowRewardedVideoAd()
        {
            RewardedAd ad = RewardedAd.Create();
            if (ad == null)
            {
                // A rewarded ad that cannot be created is reported through the show-failure event,
                // because rewarded ads have no separate creation-failure event here.
                FailedToShowRewardedVideoAd?.Invoke("Rewarded ad could not be created");
                return;
            }
            ad.OnRewardedAdFailedToOpen += error => FailedToShowRewardedVideoAd?.Invoke(error);
            ad.OnRewardedAdClosed += completed => ClosedRewardedVideoAd?.Invoke(completed);
            ad.Show();
        }
    }
}
