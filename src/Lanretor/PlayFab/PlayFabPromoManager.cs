/*
 * Asks the server for its time, then reads both promo lists in one title data request. Items are
 * parsed first because each set's active products are filtered against the item dictionary. Sets
 * outside their window are dropped, and the delegate supplies purchase counts and last shown
 * indexes. The kept sets are stored for GetLiveSetIDForProduct and passed to the callback with the
 * server time.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using Lanretor.Util;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// Promo sets and items from the title data keys "PromoSets" and "PromoItems" (lists). Only
    /// the sets on sale at server time are returned; each fetch refills availablePromoItemsDict
    /// (product ID to item).
    /// </summary>
    public class PlayFabPromoManager : SingletonBehaviour<PlayFabPromoManager>
    {
        const string SETS_KEY = "PromoSets";
        const string ITEMS_KEY = "PromoItems";

        public IPlayFabPromoDelegate Delegate;

        public Dictionary<string, PlayFabPromoItem> availablePromoItemsDict = new Dictionary<string, PlayFabPromoItem>();

        /// <summary>
        /// Live sets of the last successful fetch; each fetch replaces the whole list.
        /// </summary>
        List<PlayFabPromoItemSet> _liveSets = new List<PlayFabPromoItemSet>();

        /// <summary>The ID of the first set of the last fetch that has the product on sale, or null.</summary>
        public string GetLiveSetIDForProduct(string productID)
        {
            PlayFabPromoItemSet set = _liveSets.Find(s => s.activeItems.Contains(productID));
            return set == null ? null : set.setID;
        }

        public void FetchPromoItems(Action<PlayFabPromoManager, DateTime, List<PlayFabPromoItemSet>> resultCallback, Action<PlayFabPromoManager, string> errorCallback)
        {
            // Server time, not device time, decides which sets are live, so a changed device clock
            // cannot open or close a window.
            PlayFabClientAPI.GetTime(new GetTimeRequest(), time =>
            {
                PlayFabClientAPI.GetTitleData(new GetTitleDataRequest { Keys = new List<string> { SETS_KEY, ITEMS_KEY } }, result =>
                {
                    string json;
                    availablePromoItemsDict.Clear();
                    if (result.Data.TryGetValue(ITEMS_KEY, out json))
                    {
                        foreach (PlayFabPromoItem item in PlayFabSimpleJson.DeserializeObject<List<PlayFabPromoItem>>(json))
                        {
                            // A product ID listed twice keeps the later item.
                            availablePromoItemsDict[item.productID] = item;
                        }
                    }
                    List<PlayFabPromoItemSet> sets = new List<PlayFabPromoItemSet>();
                    if (result.Data.TryGetValue(SETS_KEY, out json))
                    {
                        foreach (PlayFabPromoItemSet set in PlayFabSimpleJson.DeserializeObject<List<PlayFabPromoItemSet>>(json))
                        {
                            // Start is inclusive and end exclusive: a set ending at 12:00 is
                            // already gone at 12:00 server time.
                            if (set.startDate <= time.Time && time.Time < set.endDate)
                            {
                                // Example: maxPurchases 2 and two purchases in the window give no
                                // active items. Otherwise only products that also appear in
                                // PromoItems stay active.
                                set.activeItems = set.maxPurchases > 0 && Delegate.TimesPurchasedWithinTimePeriod(set.setID, set.startDate, set.endDate) >= set.maxPurchases
                                    ? new List<string>() : set.items.FindAll(availablePromoItemsDict.ContainsKey);
                                set.lastShownIndex = Delegate.GetLastActiveItemIndex(set.setID);
                                sets.Add(set);
                            }
                        }
                    }
                    _liveSets = sets;
                    resultCallback(this, time.Time, sets);
                }, error => errorCallback(this, error.GenerateErrorReport()));
            }, error => errorCallback(this, error.GenerateErrorReport()));
        }
    }
}
