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
    /// The title news as list entries. Each news body is a JSON object with the entry's fields; a
    /// news item is read once PlayerPrefs holds "news_{id}" (set by the news frame).
    /// </summary>
    public class PlayFabNewsManager : SingletonBehaviour<PlayFabNewsManager>
    {
        const int NEWS_COUNT = 10;

        /// <summary>
        /// Counts the news items not read yet; no answer when the server cannot be reached.
        /// </summary>
        public static void CountNews(Action<int> resultCallback)
        {
            PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest { Count = NEWS_COUNT }, result =>
            {
                int count = 0;
                foreach (TitleNewsItem item in result.News)
                {
                    if (PlayerPrefs.GetInt("news_" + item.NewsId) == 0)
                    {
                        count++;
                    }
                }
                resultCallback(count);
            }, error => Debug.LogWarning("CountNews: " + error.GenerateErrorReport()));
        }

        public void FetchNewsList(Action<PlayFabNewsManager, List<PlayFabNewsEntry>> resultCallback, Action<PlayFabNewsManager, string> errorCallback)
        {
            PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest { Count = NEWS_COUNT }, result =>
            {
                List<PlayFabNewsEntry> entries = new List<PlayFabNewsEntry>();
                foreach (TitleNewsItem item in result.News)
                {
                    PlayFabNewsEntry entry = PlayFabSimpleJson.DeserializeObject<PlayFabNewsEntry>(item.Body);
                    entry.id = item.NewsId;
                    entry.date = item.Timestamp.ToString("o");
                    entry.longTitle = entry.longTitle ?? item.Title;
                    entry.shortTitle = entry.shortTitle ?? item.Title;
                    entries.Add(entry);
                }
                resultCallback(this, entries);
            }, error => errorCallback?.Invoke(this, error.GenerateErrorReport()));
        }

        public void FetchImage(PlayFabNewsEntry entry, string link, Action<PlayFabNewsManager, PlayFabNewsEntry, Texture2D> resultCallback, Action<PlayFabNewsManager, string> errorCallback)
        {
            PlayFabManager.LoadImage(link, texture => resultCallback(this, entry, texture), error => errorCallback?.Invoke(this, error));
        }
    }
}
