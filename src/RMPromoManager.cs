/*
 * Keeps a local per-set and per-item history of promotions in the player's save data, layered on
 * PlayFabPromoManager. Start registers this object as that manager's delegate. FetchPromos stores
 * the caller's callback and requests promo sets; on success the sets are merged into
 * PromoDataList, the callback runs, and then save data is written. Purchases are recorded the same
 * way, and the query methods read the saved history back. Dates are stored as DateTime.ToString()
 * text and read back with DateTime.Parse, so both sides use the current culture's format.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Lanretor.Util;
using Lanretor.PlayFab;
using Lanretor.Leaderboards;

public class RMPromoManager : SingletonBehaviour<RMPromoManager>, IPlayFabPromoDelegate
{
    //everything is handled by the playFab promo manager
    //we just store additional information locally for specific versions of the promo,
    //which we want to keep track of, based on the player for created, purchased, and shown to the player, etc

    // reference to the Promo Manager from PlayFab
    PlayFabPromoManager _promoManager;

    /// <summary>
    /// Holds one callback at a time; a second FetchPromos call replaces it, so any later success
    /// invokes the most recent callback.
    /// </summary>
    System.Action<RMPromoManager, List<PlayFabPromoItemSet>> tempCallback;

    public string GetPromoJSON()
    {
        // Serializes the whole saved promo history, not just the latest fetch.
        return PlayFab.Json.PlayFabSimpleJson.SerializeObject(SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList);
    }

    // Use this for initialization
    void Start ()
    {
        // get our reference (because we dont want to have to restart the game)
        _promoManager = SingletonBehaviour<PlayFabPromoManager>.Instance;

        // setup the delegate
        _promoManager.Delegate = this;
    }

    public void FetchPromos(System.Action<RMPromoManager, List<PlayFabPromoItemSet>> resultCallback)
    {
        this.tempCallback = resultCallback;
        SingletonBehaviour<PlayFabPromoManager>.Instance.FetchPromoItems(PromoFetchedSuccess, PromoFetchedError);
    }

    //
    // IPlayFabPromoDelegate interface implementation
    //
    
    public void PromoFetchedSuccess(PlayFabPromoManager manager, DateTime dateTime, List<PlayFabPromoItemSet> promoItemsSet)
    {
        // The fetched sets are merged into save data before the callback runs, so the callback's
        // queries already see them; the save comes last.
        Debug.Log("PromoFetchedSuccess: ");
        
        IngestPromoSets(dateTime, promoItemsSet);

        tempCallback(this, promoItemsSet);
        
        //save Promo Data to Disk
        SingletonBehaviour<PlayerDataManager>.Instance.Save();
    }

    public void PromoFetchedError(PlayFabPromoManager manager, string message)
    {
        // Only logs. The stored callback is not invoked, so callers get no result on failure.
        Debug.Log("PromoFetchedError: " + message);
    }

    /// <summary>
    /// Merges a fetch into save data. For a known set, each active item either has its
    /// LastShownDate refreshed or is appended as a new record, and saved items absent from the
    /// fetch are left as they are. The set's own LastShownDate and LastShownItemIndex are written
    /// only when the set is first recorded.
    /// </summary>
    private void IngestPromoSets(DateTime currentTime, List<PlayFabPromoItemSet> promoSets)
    {
        foreach(PlayFabPromoItemSet set in promoSets)
        {
            //update local information as needed
            bool setFound = false;
            foreach(RMPromoSetData promoSet in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
            {
                // There is no break, so if the save holds several records with this set ID, each
                // one is merged.
                if (promoSet.SetID.Equals(set.setID))
                { 
                    setFound = true;

                    foreach(string itemID in set.activeItems)
                    {
                        bool foundItem = false;
                        foreach(RMPromoItemData itemData in promoSet.Items)
                        {
                            // There is no break here either, so duplicate records of one product
                            // in a set all get the new date.
                            if(itemData.ProductID.Equals(itemID))
                            {
                                foundItem = true;
                                itemData.LastShownDate = currentTime.ToString();
                            }
                        }

                        if(!foundItem)
                        {
                            RMPromoItemData itemData = new RMPromoItemData();
                            itemData.ProductID = itemID;
                            itemData.LastShownDate = currentTime.ToString();
                            promoSet.Items.Add(itemData);
                        }
                    }
                }
            }

            if(!setFound)
            {
                RMPromoSetData setData = new RMPromoSetData();
                setData.SetID = set.setID;
                setData.LastShownDate = currentTime.ToString();
                setData.LastShownItemIndex = set.lastShownIndex;

                SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList.Add(setData);

                foreach(string itemID in set.activeItems)
                {
                    RMPromoItemData itemData = new RMPromoItemData();
                    itemData.ProductID = itemID;
                    itemData.LastShownDate = currentTime.ToString();
                    setData.Items.Add(itemData);
                }
            }
        }
    }

    public void PurchasePromoItem(string setID, string productID, DateTime purchaseDate)
    {
        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {
            if(set.SetID.Equals(setID))
            {
                // The purchase is logged on the set even when productID matches none of its items.
                // An unknown setID records nothing, but the save below still runs.
                set.PurchaseDates.Add(purchaseDate.ToString());
                foreach(RMPromoItemData item in set.Items)
                {
                    if(item.ProductID.Equals(productID))
                    {
                        item.PurchaseDates.Add(purchaseDate.ToString());
                        break;
                    }
                }
                break;
            }
        }

        SingletonBehaviour<PlayerDataManager>.Instance.Save();
    }

    //probably won't use but could in the future
    public int TimesPurchasedLifetime(string setID)
    {
        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {
            if(set.SetID.Equals(setID))
            {
                // Counts set-level purchases, which include every product bought from this set.
                return set.PurchaseDates.Count;
            }
        }

        return 0;
    }

    public int TimesPurchasedWithinTimePeriod(string setID, DateTime startDate, DateTime endDate)
    {

        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {
            if(set.SetID.Equals(setID))
            {
                int totalItemsPurchased = 0;
                foreach(string date in set.PurchaseDates)
                {
                    DateTime purchaseDate = DateTime.Parse(date);
                    // Both bounds are inclusive, so a purchase stamped exactly at endDate counts.
                    if(purchaseDate >= startDate && purchaseDate <= endDate)
                    {
                        totalItemsPurchased++;
                    }
                }
                return totalItemsPurchased;
            }
        }

        return 0;
    }

    public int GetLastActiveItemIndex(string setID)
    {
        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {
            if(set.SetID.Equals(setID))
            {
                return set.LastShownItemIndex;
            }
        }

        // -1 marks a set with no saved record.
        return -1;
    }

    public List<string> GetActivePromoItems(string setID, DateTime startDate, DateTime endDate)
    {
        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {
            if(set.SetID.Equals(setID))
            {
                List<string> activeItems = new List<string>();
                foreach(RMPromoItemData item in set.Items)
                {
                    DateTime lastShownDate = DateTime.Parse(item.LastShownDate);
                    // Items count as active by their last shown date, inclusive at both ends. An
                    // unknown set yields an empty list rather than null.
                    if(lastShownDate >= startDate && lastShownDate <= endDate)
                    {
                        activeItems.Add(item.ProductID);
                    }
                }
                return activeItems;
            }
        }

        return new List<string>();
    }

    public int TimesPurchased(string productID)
    {
        int totalPurchases = 0;

        foreach(RMPromoSetData set in SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PromoDataList)
        {

            // Sums item-level purchases across all sets, so a product offered in several sets
            // counts purchases from all of them.
            foreach(RMPromoItemData item in set.Items)
            {
                if(item.ProductID.Equals(productID))
                {
                    totalPurchases += item.PurchaseDates.Count;
                }
            }
        }
        return totalPurchases;
    }
}
