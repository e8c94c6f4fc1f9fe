/*
 * Loads the other-games list from title data, and each game's icon, and reports through callbacks
 * that take the manager as first argument. FetchIcon downloads the entry's icon link through the
 * shared image loader and turns the texture into a sprite on the entry.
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
    /// The studio's other games, from the title data key "MoreGames" (a list of entries).
    /// </summary>
    public class PlayFabMoreGamesManager : SingletonBehaviour<PlayFabMoreGamesManager>
    {
        const string KEY = "MoreGames";

        public void FetchGamesList(Action<PlayFabMoreGamesManager, List<PlayFabMoreGamesEntry>> resultCallback, Action<PlayFabMoreGamesManager, string> errorCallback)
        {
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { KEY } }, result =>
            {
                string json;
                // A title without the key gives an empty list, not null, so callers can loop over
                // the result without a check.
                resultCallback(this, result.Data.TryGetValue(KEY, out json) ? PlayFabSimpleJson.DeserializeObject<List<PlayFabMoreGamesEntry>>(json) : new List<PlayFabMoreGamesEntry>());
            }, error => errorCallback?.Invoke(this, error.GenerateErrorReport()));
        }

        /// <summary>
        /// Sets entry.iconSprite before calling back.
        /// </summary>
        public void FetchIcon(PlayFabMoreGamesEntry entry, Action<PlayFabMoreGamesManager, PlayFabMoreGamesEntry, Texture2D> resultCallback, Action<PlayFabMoreGamesManager, string> errorCallback)
        {
            PlayFabManager.LoadImage(entry.iconLink, texture =>
            {
                // The sprite covers the whole texture with a centred pivot. It is stored before
                // the callback, so the callback already finds it on the entry.
                entry.iconSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                resultCallback(this, entry, texture);
            }, error => errorCallback?.Invoke(this, error));
        }
    }
}
