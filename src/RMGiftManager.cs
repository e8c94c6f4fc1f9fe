/*
 * Keeps a saved record per gift ID in PlayerDataManager.SaveData.GiftDataList and credits gift
 * contents to the player. ClaimGiftTest stores a single result callback, registers this object as
 * the gift delegate and asks PlayFabGiftManager for claimable gifts. On success, unseen IDs get
 * unclaimed records, the save is written, and the stored callback receives the fetched gifts.
 * RedeemGift credits coins or premium currency, marks or creates a claimed record, saves, and
 * reports to analytics. HasClaimedGift and GetGift read the same list by linear search on GiftID.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;

using Lanretor.PlayFab;
using Lanretor.Util;

/// <summary>
/// One persisted entry per gift ID. IsClaimed is set only by RedeemGift, and PurchaseDates is never
/// written in this class.
/// </summary>
[Serializable]
public class RMGifttData{
	public string GiftID;
	public bool IsClaimed;
	public List<string> PurchaseDates = new List<string>();
}

public class RMGiftManager : SingletonBehaviour<RMGiftManager>, IPlayFabGiftDelegate {

	private PlayFabGiftManager _giftManager;
	
	//--------------------------------------------------
	// PublicMethods
	//--------------------------------------------------

	public string GetGiftJSON() {
		// Returns the whole saved gift list, claimed and unclaimed records alike, as JSON.
		return PlayFabSimpleJson.SerializeObject(PlayerDataManager.Instance.SaveData.GiftDataList, null);
	}

    // Use this for initialization
    void Start ()
    {
		_giftManager = PlayFabGiftManager.Instance;
        _giftManager.Delegate = this;
	}

	/// <summary>
	/// Holds one pending callback. A second ClaimGiftTest made before the first fetch succeeds
	/// replaces it, and both results then go to the newer caller.
	/// </summary>
	Action<RMGiftManager, List<PlayFabGift>> tempCallback;
	public void ClaimGiftTest(Action<RMGiftManager, List<PlayFabGift>> resultCallback ) {
		tempCallback = resultCallback;
        PlayFabGiftManager.Instance.Delegate = this;
        PlayFabGiftManager.Instance.FetchClaimableGifts( GiftFetchedSuccess, GiftFetchedError );
	}

	public void GiftFetchedSuccess(PlayFabGiftManager manager, DateTime dateTime, List<PlayFabGift> gifts ) {
        Debug.Log ("GiftFetchedSuccess: ");
		// Records are added only for IDs not yet saved and start with IsClaimed false. Existing
		// records, including claimed ones, are left as they are.
		foreach (PlayFabGift gift in gifts) {
			RMGifttData giftData = GetGift(gift.giftID);
			if (giftData == null) {
				giftData = new RMGifttData();
				giftData.GiftID = gift.giftID;
				PlayerDataManager.Instance.SaveData.GiftDataList.Add(giftData);
			}
		}
		PlayerDataManager.Instance.Save ();
		tempCallback.Invoke (this, gifts);
	}
	public void GiftFetchedError(PlayFabGiftManager manager, string message ) {
		Debug.Log ("GiftFetchedError: " + message);
	}

	/// <summary>
	/// Returns the first entry whose GiftID matches, or null when none does. An entry with a null
	/// GiftID would throw on Equals.
	/// </summary>
	public RMGifttData GetGift(string giftID) {
		foreach (RMGifttData giftData in PlayerDataManager.Instance.SaveData.GiftDataList) {
			if (giftData.GiftID.Equals (giftID)) {
				return giftData;
			}
		}
		return null;
	}

	/// <summary>
	/// Credits the contents before marking the gift claimed; types other than "coins" and "premium"
	/// are only logged.
	/// </summary>
	public void RedeemGift(PlayFabGift gift) {
		// Captures the coin balance, truncated to int, before any content is credited, so
		// GameManager can compare it with the balance afterwards.
		GameManager.Instance.coinsBeforeGain = (int)PlayerDataManager.Instance.GetCoins();
		foreach (PlayFabGameContent content in gift.contents) {
			switch(content.type) {
			case "coins":
				PlayerDataManager.Instance.AddCoins (content.quantity, 0f);
				break;
			case "premium":
				PlayerDataManager.Instance.AddPremium (content.quantity);
				break;
			}
            Debug.Log("Added " + content.quantity +" " + content.type + " to player");
		}
		bool isGiftOnSave = false;
		// The loop has no break, so every saved entry with a matching ID is marked claimed, not
		// only the first.
		foreach (RMGifttData giftData in PlayerDataManager.Instance.SaveData.GiftDataList) {
            Debug.Log("Gift: " + giftData.GiftID);
            if (giftData.GiftID == gift.giftID) {
	            isGiftOnSave = true;
                giftData.IsClaimed = true;
            }
        }
        // A gift redeemed without an earlier fetch still gets a record, created here already
        // claimed.
        if (!isGiftOnSave) {
	        RMGifttData giftData = new RMGifttData();
	        giftData.GiftID = gift.giftID;
	        giftData.IsClaimed = true;
	        PlayerDataManager.Instance.SaveData.GiftDataList.Add(giftData);
        }
		PlayerDataManager.Instance.Save ();
		RMAnalyticsHelper.OnGiftClaimed(new GiftClaimedData());
	}

	public bool HasClaimedGift(string giftID) {
		foreach (RMGifttData giftData in PlayerDataManager.Instance.SaveData.GiftDataList) {
			if (giftData.GiftID.Equals (giftID)) {
				return giftData.IsClaimed;
			}
		}
		// An ID with no saved record counts as not claimed.
		return false;
	}

	public string GetPlayFabId() {
        return PlayFabManager.Instance.PlayFabId;
    }

	public int GetPurchaseCount() {
		return PlayerDataManager.Instance.SaveData.PlayerInfo.InAppsBought;
	}

	public DateTime GetFirstLoginDate() {
		return PlayerDataManager.Instance.SaveData.PlayerInfo.LastDataResetDate;
	}
}
