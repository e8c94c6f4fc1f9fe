/*
 * Fetches the title data entry "ImageAd", parses it into a PlayFabImageAd, then loads the image it
 * names with PlayFabManager.LoadImage. The callback gets the ad with its texture filled in. A
 * missing entry, a failed image load or a failed request is only logged, so the caller hears
 * nothing in those cases.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Serves the studio's own image ad from title data; calls back only when the ad and its image
    /// are found.
    /// </summary>
    public class PlayFabAdManager : SingletonBehaviour<PlayFabAdManager>
    {
        const string KEY = "ImageAd";

        public void FetchImageAd(Action<PlayFabAdManager, PlayFabImageAd> resultCallback)
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { KEY } }, result =>
            {
                string json;
                // No such key in title data means no ad is running; the callback is not called.
                if (!result.Data.TryGetValue(KEY, out json))
                {
                    Debug.LogWarning("FetchImageAd: no image ad");
                    return;
                }
                PlayFabImageAd ad = PlayFabSimpleJson.DeserializeObject<PlayFabImageAd>(json);
                // imageLink is resolved by LoadImage relative to the program's folder; an empty or
                // missing path ends here with a warning.
                PlayFabManager.LoadImage(ad.imageLink, texture =>
                {
                    ad.image = texture;
                    resultCallback(this, ad);
                }, error => Debug.LogWarning("FetchImageAd: " + error));
            }, error => Debug.LogWarning("FetchImageAd: " + error.GenerateErrorReport()));
        }
    }
}
