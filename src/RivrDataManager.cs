/*
 * Computes per-character Rivr upgrade bonuses, follower counts, idle coin accrual and generated
 * posts. It reads and writes state held in PlayerDataManager.SaveData: RivrDic maps a character
 * key to its follower count F and upgrade levels U, and PlayerInfo keeps the accrual and
 * collection timestamps. Bonuses come from the level stored in U, looked up in the rivrUpgradeList
 * table, where level n is stored at levelData[n-1]. Both follower-changing methods call
 * IncrementCoinsToCollect before changing F, so minutes already elapsed are paid at the old
 * follower count. Most setters call Save immediately after changing data.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

using Lanretor.Util;
using Lanretor.PlayFab;

public class RivrDataManager : SingletonBehaviour<RivrDataManager> {
	
	/// <summary>
	/// Both lists are public fields that are never assigned here. They must be set before any
	/// bonus, upgrade or post method runs.
	/// </summary>
	public RivrUpgradeList rivrUpgradeList;
	public RivrUserList rivrUserList;
	
	public double GetBonusCoinLimit(string characterKey) {
		return GetBonusForUpgrade ("thm", characterKey);;
	}
	public double GetBonusPercentFollowers(string characterKey) {
		return GetBonusForUpgrade ("cmr", characterKey);;
	}
	public double GetBonusPercentCoins(string characterKey) {
		return GetBonusForUpgrade ("stk", characterKey);;
	}
	public double GetBonusReductionOnCollectionInterval(string characterKey) {
		return GetBonusForUpgrade ("prt", characterKey);;
	}
	public double GetBonusPercentReduceDecay(string characterKey) {
		return GetBonusForUpgrade ("wrt", characterKey);;
	}
	/// How much bonus followers does character get due to the account level. From 0 to value
	public double GetBonusFollowerLimit(string characterKey) {
		return GetBonusForUpgrade ("act", characterKey);;
	}

	/// <summary>
	/// Finds the table entry for upgradeKey and maps the character's level to a value. Level 0
	/// gives 0, and level 3 returns levelData[2].upgradeValue. A key missing from the table gives
	/// 0. A key that is listed but has no branch below, such as "prt", keeps levelIndex at 0 and so
	/// also gives 0.
	/// </summary>
	public double GetBonusForUpgrade(string upgradeKey, string characterKey) {
		foreach (RivrUpgradeData u in rivrUpgradeList.GetRivrUpgradeList()) {
			if (u.upgradeKey == upgradeKey) {
				int levelIndex = 0;
				if (upgradeKey == "thm") {
					levelIndex = SingletonBehaviour<RivrDataManager>.Instance.GetThemeProgressForKey (characterKey);
				} else if (upgradeKey == "cmr") {
					levelIndex = SingletonBehaviour<RivrDataManager>.Instance.GetCameraProgressForKey (characterKey);
				} else if (upgradeKey == "stk") {
					levelIndex = SingletonBehaviour<RivrDataManager>.Instance.GetStickersProgressForKey (characterKey);
				} else if (upgradeKey == "wrt") {
					levelIndex = SingletonBehaviour<RivrDataManager>.Instance.GetWritersProgressForKey (characterKey);
				} else if (upgradeKey == "act") {
					levelIndex = SingletonBehaviour<RivrDataManager>.Instance.GetAccountProgressForKey (characterKey);
				}

				if (levelIndex == 0) {
					return 0;
				}
				// Converts the 1-based level to a 0-based index. Level 1 reads levelData[0].
				levelIndex--;
				RivrUpgradeLevelData level = u.levelData [levelIndex];
				return level.upgradeValue;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Accrues pending coins first, while F still holds the old count. The status reflects the sign
	/// of amount, not the net change after clamping.
	/// </summary>
	public void AddFollowersForKey(string key, int amount)  {
		IncrementCoinsToCollect();
		if (amount > 0) {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Up);
		}
		else if (amount < 0) {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Down);
		}
		else  {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Equal);
		}

		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.F += amount;
		// Followers are clamped to the range from 0 to baseMaxFollowers plus the account-level
		// bonus. Each term is truncated to int before they are added.
		int maxFolowers = (int)rivrUpgradeList.baseMaxFollowers + (int)GetBonusFollowerLimit(key);
		if (data.F > maxFolowers)  {
			data.F = maxFolowers;
		}
		if (data.F < 0) {
			data.F = 0;
		}
	}
		
	/// <summary>
	/// Derives followers from a run's result. For example, score 10 and coins 4 give (int)(12.5 + 6
	/// + 1) = 19. With a 0.2 bonus that becomes (int)(19 * 1.2) = 22, which is then added and
	/// clamped.
	/// </summary>
	public void AddFollowersForKey(string key, float score, int coins) {
		IncrementCoinsToCollect();
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		double bonusFollowers = 1 + GetBonusPercentFollowers(key);
		int newFollowers = (int)( (score*1.25) + (coins*1.5) + 1);
		print("newFollowersOld:" + newFollowers);
		newFollowers = (int)( newFollowers * bonusFollowers );
		print("newFollowersNew:" + newFollowers + " bonus: " + bonusFollowers);
		data.F += newFollowers;
		int maxFolowers = (int)rivrUpgradeList.baseMaxFollowers + (int)GetBonusFollowerLimit(key);
		
		print ("maxFollowers:" + maxFolowers);
		if (data.F > maxFolowers)  {
			data.F = maxFolowers;
		}
		if (data.F < 0) {
			data.F = 0;
		}	
		// Unlike the other overload, the status is set after clamping, but it still follows the
		// computed gain rather than the clamped change.
		if (newFollowers > 0) {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Up);
		} else if (newFollowers < 0) {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Down);
		} else {
			SingletonBehaviour<PlayerDataManager>.Instance.SetFollowerStatusForKey(key, FollowersStatus.Equal);
		}
	}

	public int GetFollowersForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.F;
	}

	/// <summary>
	/// Marks a collection. It stamps the time used by TimeRemainingToCollect and empties the
	/// pending pool read by GetCoinsToCollect.
	/// </summary>
	public void UpdateCoinsCollected() {
		SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.CoinsLastCollected = DateTime.Now;
		SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.RivrCoins = 0;
		SingletonBehaviour<PlayerDataManager>.Instance.Save();
	}

	public void UpdateRivrCoinsLastIncremented(DateTime newDate) {
		SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.RivrCoinsLastIncremented = newDate;
		SingletonBehaviour<PlayerDataManager>.Instance.Save();
	}

	/// <summary>
	/// Only credits the given amount and saves. Emptying the pending pool is left to
	/// UpdateCoinsCollected.
	/// </summary>
	public void RetrieveCoinsToCollectForKey(double amount) {
		SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(amount, 0f);
		SingletonBehaviour<PlayerDataManager>.Instance.Save();
	}

	/// <summary>
	/// Steps through six interval slots and wraps back to 0. From slot 5 the next slot is (5 + 1) %
	/// 6 = 0, which is 300 seconds in GetCollectInterval.
	/// </summary>
	public void UpdateCollectInterval() {
		SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.CoinCollectInterval = (SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.CoinCollectInterval + 1) % 6;
		SingletonBehaviour<PlayerDataManager>.Instance.Save();
	}

	/// <summary>
	/// An upgrade is allowed while the stored level is below maxLevel. Any key not listed here
	/// returns false.
	/// </summary>
	public bool CanUpgradeRivrUpgradeWith(string characterKey, string upgradeKey) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [characterKey];
		RivrUpgradeData upgradeData = rivrUpgradeList.GetUpgradeDataForKey(upgradeKey);
		if (upgradeKey == "thm") {
			return data.U.T < upgradeData.maxLevel;
		} else if (upgradeKey == "cmr") {
			return data.U.C < upgradeData.maxLevel;
		} else if (upgradeKey == "stk") {
			return data.U.S < upgradeData.maxLevel;
		} else if (upgradeKey == "wrt") {
			return data.U.W < upgradeData.maxLevel;
		} else if (upgradeKey == "act") {
			return data.U.A < upgradeData.maxLevel;
		}
		return false;
	}
	
	public void AddThemeProgressForKey(string key, int amount)  {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.U.T += amount;
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
	}

	public int GetThemeProgressForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.U.T;
	}

	public void AddCameraProgressForKey(string key, int amount)  {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.U.C += amount;
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
	}

	public int GetCameraProgressForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.U.C;
	}

	public void AddStickersProgressForKey(string key, int amount)  {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.U.S += amount;
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
	}

	public int GetStickersProgressForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.U.S;
	}

	public void AddWritersProgressForKey(string key, int amount)  {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.U.W += amount;
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
	}

	public int GetWritersProgressForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.U.W;
	}
	
	public void AddAccountProgressForKey(string key, int amount)  {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		data.U.A += amount;
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
	}

	public int GetAccountProgressForKey(string key) {
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
		return data.U.A;
	}

	/// <summary>
	/// Intro posts use the fixed "intropost" key and get no likes or comments.
	/// </summary>
	public RivrPost GeneratorIntroPost( string url ) {
		string key = "intropost";
		return GeneratePost (url, key, true);
	}

	public RivrPost GeneratePost(string url, int level) {
		string key = rivrUserList.GetPostKey(level);
		return GeneratePost (url, key);
	}

	public RivrPost GeneratePost(string url, string messageKey, bool isIntro = false) {
		RivrPost rivrPost = new RivrPost (DateTime.Now, url, messageKey, isIntro);
		if (!isIntro) {
			// Random.Range with int bounds excludes the upper bound, so each like count falls
			// between 1 and 999.
			rivrPost.AddLike (LikeType.Hrt, UnityEngine.Random.Range (1, 1000));
			rivrPost.AddLike (LikeType.LOL, UnityEngine.Random.Range (1, 1000));
			rivrPost.AddLike (LikeType.Wow, UnityEngine.Random.Range (1, 1000));	
			List<string> usedCommenter = new List<string>();
			// Picks three commenters. Each pick is given the list of names already used in this
			// post, and each comment gets an index from 1 to 4.
			for (int i = 0; i < 3; i++) {
				string randomCommenter = rivrUserList.RandomCommenter(usedCommenter);
				usedCommenter.Add(randomCommenter);
				int randomComment = UnityEngine.Random.Range (1, 5);
				rivrPost.AddComment (randomCommenter, randomComment);
			}
		}
		return rivrPost;
	}

	/// <summary>
	/// The message key depends on the character's writers level, and the post is stored under the
	/// character key and saved.
	/// </summary>
	public RivrPost AddRivrPost( string key, string url ) {
		int level = GetWritersProgressForKey (key);
		string messageKey = rivrUserList.GetPostKey (level);
		RivrPost rivrPost = GeneratePost (url, messageKey);
		SingletonBehaviour<PlayerDataManager>.Instance.SaveData.LocalSettings.AddRivrPost (rivrPost, key);
		SingletonBehaviour<PlayerDataManager>.Instance.Save ();
		return rivrPost;
	}

	/// <summary>
	/// Builds the local image path as persistentDataPath/key.png.
	/// </summary>
	public string GetURLForIMGKey(string key) {
		return Application.persistentDataPath + "/" + key+ ".png";
	}

	/// <summary>
	/// The current level doubles as the index of the next level, because level n is stored at n-1.
	/// At level 2, levelData[2] holds the price of level 3. Each upgrade is checked against the
	/// full coin balance on its own, so the count is not a total that can be bought together.
	/// </summary>
	public int GetAffordableUpgrades(string characterKey) {
		int affordableUpgrades = 0;
		RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [characterKey];
		foreach (RivrUpgradeData u in rivrUpgradeList.GetRivrUpgradeList()) {
			int upgradeLevel = data.U.GetUpgradesValueForKey(u.upgradeKey); 
			if (upgradeLevel < u.maxLevel)  {
				RivrUpgradeLevelData nextLevel = u.levelData[upgradeLevel];
				if (nextLevel.price <= SingletonBehaviour<PlayerDataManager>.Instance.GetCoins())  {
					affordableUpgrades++;
				}
			}
		}
		return affordableUpgrades;
	}

	/// <summary>
	/// Maps the stored slot to seconds: 300, 900, 1800, 3600, 10800 or 21600. The % 6 keeps the
	/// lookup in range even if the stored value exceeds 5.
	/// </summary>
	public double GetCollectInterval() {
		double returnInterval = 300;
		switch (SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.CoinCollectInterval % 6) {
		case 0: returnInterval = 300; break;
		case 1: returnInterval = 900; break;
		case 2: returnInterval = 1800; break;
		case 3: returnInterval = 3600; break;
		case 4: returnInterval = 10800; break;
		case 5: returnInterval = 21600; break;
		}
		return returnInterval;
	}

	public double TimeRemainingToCollect() {
		DateTime currentDate = DateTime.Now;
		DateTime lastDate = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.CoinsLastCollected;
		TimeSpan diff = currentDate - lastDate;
		double collectCoinsInterval = GetCollectInterval();
		
		// Truncated to whole seconds and floored at 0. With a 900-second interval and 1000 seconds
		// elapsed, the result is 0.
		int remainingTime = (int)(collectCoinsInterval-diff.TotalSeconds);

		if (remainingTime < 0) {
			remainingTime = 0;
		}

		return remainingTime;
	}

	/// <summary>
	/// Pays only whole minutes since the last accrual. When under a minute has passed, nothing is
	/// added and the timestamp is left unchanged.
	/// </summary>
	public void IncrementCoinsToCollect() {
		double amountToIncrement = 0;
		DateTime lastDate = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.RivrCoinsLastIncremented;
		DateTime currentDate = DateTime.Now;
		currentDate = DateTime.Now;
		TimeSpan diff = currentDate-lastDate;
		int leftOverSeconds = (int)(diff.TotalSeconds % 60);
		// Moves the new timestamp back by the unpaid seconds so they carry over to the next call.
		// After 150 seconds, 2 minutes are paid and the stamp is set to now minus 30 seconds.
		currentDate = currentDate.AddSeconds (-leftOverSeconds);
		int minutesPassed = (int)diff.TotalMinutes;
		string key = String.Empty;
		if (minutesPassed >= 1) {
			foreach (Characters.CharacterData character in GameDataManager.Instance.CharacterList.GetAll()) {
				if (SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased (character.key)) {
					key = character.key;
					
					RivrData data = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic [key];
					int followers = data.F;
					// For each purchased character, the amount is rate × followers ÷ 60 per
					// minute, times minutes, times (1 + bonus). For example, rate 0.6 with 100
					// followers gives 1 per minute, so 2 minutes with a 0.5 bonus adds 3.
					double basecoins = SingletonBehaviour<RivrDataManager>.Instance.rivrUpgradeList.baseCoinRatePerFollower * followers;
					double basecoinsPerMins = basecoins / 60;
					double coinsToAdd = minutesPassed * basecoinsPerMins;
					double bonusCoins = 1 + SingletonBehaviour<RivrDataManager>.Instance.GetBonusPercentCoins(key);
					coinsToAdd = coinsToAdd * bonusCoins;
					amountToIncrement += coinsToAdd;
				}
			}
			SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.RivrCoins += amountToIncrement;
			// Persists the adjusted timestamp through a Save call. The RivrCoins increase above is
			// saved by that same call.
			SingletonBehaviour<RivrDataManager>.Instance.UpdateRivrCoinsLastIncremented(currentDate);
		}
	}
	/// <summary>
	/// The collectable amount is always 100 more than the accrued pool, even when the pool is
	/// empty.
	/// </summary>
	public double GetCoinsToCollect() {
		double coinsToCollect = 100;
		coinsToCollect += SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.RivrCoins;
		return coinsToCollect;
	}

	/// <summary>
	/// Keys 0 to 7 return fixed lines, and any other key, including a negative one, returns the
	/// default line.
	/// </summary>
	public string GetPostMessageForKey(int key)
	{
		string returnMessage = "Look ma, no hands!";
		switch (key) {
		case 0:
			returnMessage = "Glub glub glub."; break;
		case 1:
			returnMessage = "Top of the world!"; break;
		case 2:
			returnMessage = "Just gotta go for it."; break;
		case 3:
			returnMessage = "Pro stunt man on the river."; break;
		case 4:
			returnMessage = "Muscle gets you a long way."; break;
		case 5:
			returnMessage = "Feeling in the morning."; break;
		case 6:
			returnMessage = "I'm a fighting dreamer."; break;
		case 7:
			returnMessage = "Light at the end of the tunnel"; break;
		default: 
			returnMessage = "Started from the bottom!"; break;
			
		}
		return returnMessage;
	}
		
}
