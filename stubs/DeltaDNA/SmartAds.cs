// Stand-in for the deltaDNA SmartAds SDK: an ad is "shown" (logged) and closes completed after
// AdsStandIn.ShowFrames player frames; AdsStandIn.FailNextAd lets a test make the next one fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
    public static class AdsStandIn
    {
        /// <summary>
        /// How long an ad stays open: one second of 1/60 s player frames.
        /// </summary>
        public const int ShowFrames = 60;

        static string _failNext;
        static readonly List<KeyValuePair<int, Action>> _open = new List<KeyValuePair<int, Action>>();

        static AdsStandIn()
        {
            Player.OnReset += () =>
            {
                _failNext = null;
                _open.Clear();
            };
            Player.OnUpdate += () =>
            {
                for (int i = _open.Count - 1; i >= 0; i--)
                {
                    KeyValuePair<int, Action> ad = _open[i];
                    _open[i] = new KeyValuePair<int, Action>(ad.Key - 1, ad.Value);
                    if (ad.Key <= 1)
                    {
                        _open.RemoveAt(i);
                        ad.Value();
                    }
                }
            };
        }

        /// <summary>
        /// For tests only: the next ad shown fails to open with this error. Cleared by Player.Reset.
        /// </summary>
        public static void FailNextAd(string error = "No fill")
        {
            _failNext = error;
        }

        internal static void Show(string kind, Action opened, Action<string> failed, Action closed)
        {
            if (_failNext != null)
            {
                string error = _failNext;
                _failNext = null;
                Debug.Log("DeltaDNA SmartAds: " + kind + " failed: " + error);
                failed?.Invoke(error);
                return;
            }

            Debug.Log("DeltaDNA SmartAds: " + kind + " shown");
            opened?.Invoke();
            _open.Add(new KeyValuePair<int, Action>(ShowFrames, closed));
        }
    }

    public class InterstitialAd
    {
        public static InterstitialAd Create()
        {
            return new InterstitialAd();
        }

        public event Action OnInterstitialAdOpened;
        public event Action<string> OnInterstitialAdFailedToOpen;
        public event Action OnInterstitialAdClosed;

        public void Show()
        {
            AdsStandIn.Show("interstitial", () => OnInterstitialAdOpened?.Invoke(), e => OnInterstitialAdFailedToOpen?.Invoke(e), () => OnInterstitialAdClosed?.Invoke());
        }
    }

    public class RewardedAd
    {
        public static RewardedAd Create()
        {
            return new RewardedAd();
        }

        public event Action<string> OnRewardedAdFailedToOpen;
        /// <summary>
        /// The bool tells whether the ad was watched to the end (the reward is earned).
        /// </summary>
        public event Action<bool> OnRewardedAdClosed;

        public void Show()
        {
            AdsStandIn.Show("rewarded ad", null, e => OnRewardedAdFailedToOpen?.Invoke(e), () => OnRewardedAdClosed?.Invoke(true));
        }
    }
}
