/*
 * Runs the home menu. Each time it is enabled it recomputes the badges for new items, daily
 * quests, achievements, the Rivr screen and news, reading from StatManager, RivrDataManager and
 * PlayFabNewsManager. When it is disabled it puts the two button images back to their regular
 * sprites. The button handlers open other frames through RMFrameManager and pass RMAnalyticsHelper
 * whether the related badge was lit at that moment, so each badge's activeSelf has to be current
 * before a press. Play and Rivr presses first let TutorialManager take over.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Social;
using Lanretor.Util;	

using NorriZo;
using Stats;
using Facebook.Unity;
using System;
using Lanretor.Events;
using Lanretor.PlayFab;
using Lanretor.UI;
using System.Collections.Generic;
using Lanretor;
using Characters;
using Tutorial;


public class MainMenuFrame : Frame
{
	/// <summary>
	/// Made non-interactable once a play press is accepted, so it does not respond again while the
	/// menu hides.
	/// </summary>
	public Button playButton;

	/// <summary>
	/// Badge objects that the Check methods switch on and off; the press handlers read their
	/// activeSelf for analytics.
	/// </summary>
	[SerializeField] private GameObject newItemBadgeObject;
	[SerializeField] private GameObject achievementNotifBadge;
	[SerializeField] private GameObject dailyQuestNotifBadge;
	[SerializeField] private GameObject newsNotifBadge;
	[SerializeField] private GameObject rivrUpgradeNotif;
	[SerializeField] private GameObject rivrClaimNotif;

	/// <summary>
	/// Top and bottom images of one button. CheckForNewItems swaps them to the new-item sprites and
	/// OnDisable swaps them back; SetNativeSize resizes each image to its new sprite.
	/// </summary>
	[SerializeField] private Image buttonTopImage;
	[SerializeField] private Image buttonBottomImage;
	[SerializeField] private Sprite regularTopSprite;
	[SerializeField] private Sprite newItemTopSprite;
	[SerializeField] private Sprite regularBottomSprite;
	[SerializeField] private Sprite newItemBottomSprite;

	/// <summary>
	/// The menu stays enabled under the frames opened over it, so coming back to it recounts its
	/// badges here (OnDisable first restores the regular look).
	/// </summary>
	public override void DidFocus ()
	{
		base.DidFocus ();
		OnDisable ();
		OnEnable ();
	}

	/// <summary>
	/// Only ever switches the badge and sprites on, for any positive count stored under
	/// "NewItemCount" (default 0). Switching back off relies on OnDisable having run first, which
	/// DidFocus and the enable cycle provide.
	/// </summary>
	private void CheckForNewItems() {
		int count = PlayerPrefs.GetInt("NewItemCount", 0);

		if(count > 0) {
			newItemBadgeObject.SetActive(true);
			buttonTopImage.sprite = newItemTopSprite;
			buttonTopImage.SetNativeSize();
			buttonBottomImage.sprite = newItemBottomSprite;
			buttonBottomImage.SetNativeSize();
		}
	}

	/// <summary>
	/// Shows the badge when any non-null quest slot has reached its target with its reward
	/// unclaimed. For example, progress 5 of target 5 unclaimed lights it, while the same progress
	/// already claimed does not; otherwise the badge is hidden.
	/// </summary>
	private void CheckDailyQuestNotif() {
		bool hasNotif = false;
		DailyQuest[] dailyQuests = new DailyQuest[]{
			SingletonBehaviour<StatManager>.Instance.DailyQuest1, 
			SingletonBehaviour<StatManager>.Instance.DailyQuest2,
			SingletonBehaviour<StatManager>.Instance.DailyQuest3
		};
		foreach(DailyQuest dailyQuest in dailyQuests) {
			if(dailyQuest == null) {
				continue;
			}
			if(dailyQuest.Progress >= dailyQuest.Target && !dailyQuest.RewardClaimed) {
				hasNotif = true;
				dailyQuestNotifBadge.SetActive(true);
				break;
			}
		}
		if(!hasNotif) {
			dailyQuestNotifBadge.SetActive(false);
		}
	}

	/// <summary>
	/// Achievements form chains through Prerequisite, and only the current step of each chain
	/// should count. The first pass trims the candidates and the second lights the badge for any
	/// remaining achievement that is done but unclaimed. Example: A is B's prerequisite; if A is
	/// claimed, A is dropped and B is checked; if A is unclaimed, B is dropped and A is checked.
	/// Ids whose prerequisite is not a key stay in the list.
	/// </summary>
	private void CheckAchievementNotif() {
		bool hasNotif = false;

		List<AchievementsItem> achievementsItemsList = new List<AchievementsItem>();
		// A separate list of the keys, so the removals below do not alter the dictionary being
		// enumerated.
		List<string> achievementsIDList = new List<string>(SingletonBehaviour<StatManager>.Instance.Achievements.Keys);

		//evaluate duplicates
		foreach (string id in SingletonBehaviour<StatManager>.Instance.Achievements.Keys) {
			string prereqID = SingletonBehaviour<StatManager>.Instance.Achievements [id].Prerequisite;
			if (SingletonBehaviour<StatManager>.Instance.Achievements.ContainsKey (prereqID)) {
				if (SingletonBehaviour<StatManager>.Instance.Achievements [prereqID].RewardClaimed) {
					if (achievementsIDList.Contains (prereqID)) {
						achievementsIDList.Remove (prereqID);	
					}
				} else if (achievementsIDList.Contains (id)) {
					achievementsIDList.Remove (id);	
				}
			}
		}

		foreach (string id in achievementsIDList) {
			Achievement achievement = SingletonBehaviour<StatManager>.Instance.Achievements [id];
			if (!achievement.RewardClaimed && achievement.IsDone()) {
				achievementNotifBadge.SetActive (true);
				hasNotif = true;
				break;
			}
		}
		if (!hasNotif) {
			achievementNotifBadge.SetActive (false);
		}
	}


	/// <summary>
	/// The badge is set whenever CountNews invokes the callback, shown for any count above zero.
	/// </summary>
	private void CheckNewsNotifs() {
		PlayFabNewsManager.CountNews((count) => {
			newsNotifBadge.SetActive(count > 0);
		});
	}

	private void CheckRivrNotifs() {
		// Local x offset for the upgrade badge when the claim badge is also shown: Vector3.right *
		// -42 gives (-42, 0, 0); otherwise the badge goes back to the origin.
		float NOTIFICATION_OFFSET_AMOUNT = -42;
		bool hasClaimNotif = false;
		bool hasUpgradeNotif = false;
	
		// A remaining time of zero or less means the collection is ready to claim.
		if(SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect() <= 0) {
			hasClaimNotif = true;
			rivrClaimNotif.SetActive(true);
		} else {
			hasClaimNotif = false;
			rivrClaimNotif.SetActive(false);
		}

		// Stops at the first character with at least one affordable upgrade.
		foreach(CharacterData character in GameDataManager.Instance.CharacterList.GetAll()) {
			int upgrades = SingletonBehaviour<RivrDataManager>.Instance.GetAffordableUpgrades(character.key);
			if(upgrades > 0) {
				hasUpgradeNotif = true;
				rivrUpgradeNotif.SetActive(true);
				break;
			}
		}

		if(!hasUpgradeNotif) {
			rivrUpgradeNotif.SetActive(false);
		}

		// offset icons if both are in use
		if(hasClaimNotif && hasUpgradeNotif) {
			rivrUpgradeNotif.transform.localPosition = Vector3.right * NOTIFICATION_OFFSET_AMOUNT;
		} else {
			rivrUpgradeNotif.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Badges are recomputed every time the menu is shown and when it is focused again (DidFocus),
	/// so they reflect progress made on other screens.
	/// </summary>
	public void OnEnable() {
		CheckForNewItems();
		CheckDailyQuestNotif();
		CheckAchievementNotif();
		CheckRivrNotifs();
		CheckNewsNotifs();
	}

	/// <summary>
	/// Resets only the new-item badge and button sprites, because the other Check methods set their
	/// badges both ways.
	/// </summary>
	public void OnDisable() {
		newItemBadgeObject.SetActive(false);
		buttonTopImage.sprite = regularTopSprite;
		buttonTopImage.SetNativeSize();
		buttonBottomImage.sprite = regularBottomSprite;
		buttonBottomImage.SetNativeSize();
	}

	public void Start()
	{
		// Marks player data as loaded. If FacebookManager reports a login, it raises FBLoggedIn
		// through EventManager.
		SingletonBehaviour<PlayerDataManager>.Instance.isPlayerDataLoaded = true;

		if(SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn) {
			SingletonBehaviour<EventManager>.Instance.TriggerEvent(new FBLoggedIn());
		}
	}

	public override void UpdateIPhoneXUI()
	{
		print("test");
	}

	public void OnDestroy() {

	}

	/// <summary>
	/// Fetches gifts and shows one receive-gift frame per gift, passing RedeemGift as its action.
	/// The body is the message followed by one "quantity name" line per content item; for example,
	/// contents 3 Coins and 1 Key give "3 Coins\n1 Key\n".
	/// </summary>
	public void ClaimGiftTest () {
		SingletonBehaviour<RMGiftManager>.Instance.ClaimGiftTest ((RMGiftManager giftManager, List<PlayFabGift> gifts) => {
			foreach (PlayFabGift gift in gifts) {
				Debug.Log("Gift: " + gift.title);
				string contentString = string.Empty;
				foreach (PlayFabGameContent playFabGameContent in gift.contents) {
					contentString += playFabGameContent.quantity + " " + playFabGameContent.name + "\n";
				}
				RMFrameManager.Instance.ShowReceiveGift (gift.title, gift.message + "\n" + contentString, "OK", gift, SingletonBehaviour<RMGiftManager>.Instance.RedeemGift);
			}
		});
	}

	/// <summary>
	/// Logs every promo set, then each listed item and its contents. The item is looked up by
	/// indexer in availablePromoItemsDict, so every listed ID has to be present there.
	/// </summary>
	public void ClaimPromoTest () {
		SingletonBehaviour<RMPromoManager>.Instance.FetchPromos ((rmPromoManager, promoItemsSets) => {
			foreach (PlayFabPromoItemSet promoItemsSet in promoItemsSets) {
				Debug.Log ("*********************PromoSetName: " + promoItemsSet.name);
				Debug.Log ("PromoSetID: " + promoItemsSet.setID);
				foreach (string promoID in promoItemsSet.items) {
					PlayFabPromoItem playFabPromoItem = SingletonBehaviour<PlayFabPromoManager>.Instance.availablePromoItemsDict [promoID];
					Debug.Log ("*********************PlayFabPromoItem:");
					Debug.Log ("productID: " + playFabPromoItem.productID);
					Debug.Log ("name: " + playFabPromoItem.name);
					Debug.Log ("type: " + playFabPromoItem.type);
					Debug.Log ("virtualCurrency: " + playFabPromoItem.virtualCurrency);
					Debug.Log ("virtualPrice: " + playFabPromoItem.virtualPrice);
					foreach (PlayFabGameContent playFabGameContent in playFabPromoItem.contents) {
						Debug.Log ("*********************PlayFabGameContent:");
						Debug.Log ("contentID: " + playFabGameContent.contentID);
						Debug.Log ("name: " + playFabGameContent.name);
						Debug.Log ("type: " + playFabGameContent.type);
						Debug.Log ("quantity: " + playFabGameContent.quantity);
					}
				}
			}
		});
	}

	/// <summary>
	/// The press goes through only when TryLoadRivrTutorialWithDays returns false.
	/// </summary>
	public void DidPressPlay()
	{
		//ignore presses while in tutorial
		if (!SingletonBehaviour<TutorialManager>.Instance.TryLoadRivrTutorialWithDays()) {
			playButton.interactable = false;
			CloseMenu ();
		}
	}

	/// <summary>
	/// Starts the intro through GameManager and hides every frame through RMFrameManager.
	/// </summary>
	private void CloseMenu()
	{	
		SingletonBehaviour<GameManager>.Instance.PlayIntro();
		RMFrameManager.Instance.HideAll (true);
	}

	public void DidPressDailyQuest()
	{
		RMFrameManager.Instance.ShowDailyQuest ();
		// Reports the quests location opened from Home and whether the badge was lit at the moment
		// of the press.
		RMAnalyticsHelper.OnUIInteraction (UILocation.Quests.ToString (), UILocation.Home, dailyQuestNotifBadge.activeSelf);
	}

	public void DidPressAchievement()
	{
		RMFrameManager.Instance.ShowAchievements ();
		RMAnalyticsHelper.OnUIInteraction (UILocation.Achievements.ToString (), UILocation.Home, achievementNotifBadge.activeSelf);
	}

	public void DidPressInApp()
	{
		GameDataManager.Instance.shopAccessLocation = ShopItemPurchaseLocation.Shop;
		RMFrameManager.Instance.ShowInAppFrame ();
	}

	public void DidPressCharacterSelect()
	{
		// Read before the frame opens; analytics receives both whether any new items exist and how
		// many.
		int newItemCount = PlayerPrefs.GetInt("NewItemCount", 0);
		RMFrameManager.Instance.ShowCharacterSelect ();
		RMAnalyticsHelper.OnUIInteraction (UILocation.CharacterSelection.ToString (), UILocation.Home, newItemCount > 0, newItemCount);
	}

	public void DidPressRivr()
	{
		if (!SingletonBehaviour<TutorialManager>.Instance.TryLoadRivrTutorial ()) {
			RMFrameManager.Instance.ShowRivr ();
			// Counts the lit Rivr badges, 0 to 2; for example, claim and upgrade both lit are
			// reported as true and 2.
			int notifCount = 0;
			if(rivrUpgradeNotif.activeSelf) {
				notifCount++;
			}
			if(rivrClaimNotif.activeSelf) {
				notifCount++;
			}
			RMAnalyticsHelper.OnUIInteraction (UILocation.RivrSelection.ToString (), UILocation.Home, notifCount > 0, notifCount);
		}
	}

	public void DidPressSettings()
	{
		RMFrameManager.Instance.ShowSettings ();
	}

	public void DidPressNews() {
		RMFrameManager.Instance.ShowNews();
		RMAnalyticsHelper.OnUIInteraction (UILocation.News.ToString (), UILocation.Home, newsNotifBadge.activeSelf);
	}

	public void AddCoinsCheat()
	{
		// Adds 100 coins through PlayerDataManager.
		SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(100, 0);
	}

	public override void DidPressAndroidBack() {
		// Acts only while this frame has focus, no tutorial is active and Escape went down this
		// frame. The app quits only on a confirmed Yes.
		if(!isFocused) {
			return;
		}
		if(!SingletonBehaviour<TutorialManager>.Instance.hasTutorial) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				RMFrameManager.Instance.ShowTwoButtonFrame ("Are you sure you want to quit?", "Yes", "No", (didConfirm) => {
					if (didConfirm) {
						Application.Quit ();
					}
				});
			}
		}
	}
}
