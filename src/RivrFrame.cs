/*
 * Lists one Rivr row per character and manages coin collection. DidFocus rebuilds the rows from
 * the character list and save data. Every Update refreshes the collect button countdown. Every 60
 * seconds of frame time, Update also applies follower decay and increments the coins waiting to be
 * collected. Collecting credits the coins, resets the interval in RivrDataManager and schedules a
 * notification for the next payout. Selecting a row opens the character's profile, or a purchase
 * prompt if the character is locked.
 */
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
using Common.Others;
using Assets.SimpleAndroidNotifications;
using System;

public class RivrFrame : ScalingFrame, IRivrItemSelect
{
    public GameObject rivrItemPrefab;
    public Transform container;
    public Button collectButton;
	[SerializeField] private MessageBubble _collectBubble;
    public Image collectButtonProgress;
    public Image activeTop;
    public Image activeBottom;
    public Text revenueText;
    public Text collectButtonText;
	public Outline collectTextStroke;
	public Color timerStrokeColor, claimStrokeColor;
	public Animator animator;
	public GameObject coinImage;
    [SerializeField] private CoinRewardBurst coinRewardBurst;
    /// <summary>
    /// Starts at 0, so the first Update runs decay and the coin increment at once. After that it is
    /// reset to 60 seconds.
    /// </summary>
    private float timeCounter;
    /// <summary>
    /// Set by UpdateCollectButton every frame, and read by DidPressCollect.
    /// </summary>
    private bool canCollect;

	void Update()
	{
		base.Update();

		UpdateCollectButton();

		this.timeCounter -= Time.deltaTime;
		// timeCounter counts down by Time.deltaTime, so the minute tick only advances while this
		// frame receives Update.
		if(this.timeCounter <= 0f)
		{
			UpdateDecayOfFollowers();
			ComputeForCoinsToCollect();
			timeCounter = 60f;
		}
    }

    public override void DidPressAndroidBack() {
        if (isFocused) {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public override void DidPressBack()
    {
        // Plays the exit animation, then performs the real close 0.25 s later through BaseBack.
        this.animator.SetTrigger("Exit");
		Invoke("BaseBack", 0.25f);
    }

	/// <summary>
	/// A named method on this class that Invoke can call by string, so that it reaches the base
	/// close instead of this override.
	/// </summary>
	void BaseBack(){
		base.DidPressBack();
	}

	public void DidPressCollect()
	{ 
		if(canCollect)
		{
            double coinsToCollect = SingletonBehaviour<RivrDataManager>.Instance.GetCoinsToCollect();
            SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst(collectButton.transform.position, coinsToCollect, -20);
            // The balance is recorded in coinsBeforeGain before AddCoins credits the collected
            // amount.
            SingletonBehaviour<GameManager>.Instance.coinsBeforeGain = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();
			RMAnalyticsHelper.OnRivrIncomeCollected((int)coinsToCollect, RivrIncomeCollectLocation.RivrSelection);
			SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(coinsToCollect, 0.85f);

            SingletonBehaviour<RivrDataManager>.Instance.UpdateCollectInterval();
			SingletonBehaviour<RivrDataManager>.Instance.UpdateCoinsCollected();

			GameObject coinObject = GameObject.FindGameObjectWithTag("CoinFrame");
			canCollect = false;
			// Setting timeCounter to zero makes the next Update run decay and the coin increment
			// at once, which refreshes revenueText.
			timeCounter = 0f;
            // These two steps run only when no object tagged "CoinFrame" is found.
            if (coinObject == null)
            {
                SingletonBehaviour<RivrDataManager>.Instance.RetrieveCoinsToCollectForKey(coinsToCollect);
                revenueText.text = "100";
            }

			// The notification is scheduled for however many seconds RivrDataManager reports until
			// the next collection.
			NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect()), "Rivr Earnings Ready!", "You have coins ready for collecting on Rivr!", Color.black, NotificationIcon.Rowan);
		}
		else
		{
			// If the coins are not ready yet, tapping shows the come-back bubble and plays the
			// timer animation.
			_collectBubble.SetText(Localizer.GetText("message.comeback.claim"));
			_collectBubble.Show();
			animator.SetTrigger("ShowTimer");
		}
    }

    public void ComputeForCoinsToCollect()
    {
        // Each call adds one increment, so the waiting coins grow once per 60-second tick.
        SingletonBehaviour<RivrDataManager>.Instance.IncrementCoinsToCollect();

        double coinsToCollect = 0;
        coinsToCollect += SingletonBehaviour<RivrDataManager>.Instance.GetCoinsToCollect();
        // The int cast drops the fraction and "n0" adds group separators, so 12345.7 is shown as
        // "12,345" under a comma-grouping culture.
        revenueText.text = string.Empty + ((int)(coinsToCollect)).ToString("n0") + string.Empty;
    }

    public void UpdateCollectButton()
    {
        // Negative remaining time is clamped to zero. Hours, minutes and seconds are split with
        // integer arithmetic: 3725 gives "01:02:05". With zero hours only minutes and seconds are
        // shown, so 125 gives "02:05".
        int seconds = (int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect();

        if (seconds < 0)
        {
            seconds = 0;
        }

        string hours = Mathf.Floor(seconds / 3600).ToString("00");
        string minutes = ((seconds % 3600) / 60).ToString("00");
        string secondsText = ((seconds % 3600) % 60).ToString("00");
        if(int.Parse(hours) > 0)
        {
            collectButtonText.text = hours + ":" + minutes + ":" + secondsText;
        }
        else
        {
            collectButtonText.text = minutes + ":" + secondsText;
        }

        // At zero, the countdown text is replaced by the claim label, the claim stroke colour is
        // used, the highlight images are shown and collecting is enabled.
        if (seconds == 0)
        {
            canCollect = true;
            collectButtonText.text = Localizer.GetText("rivr.menu.claim");
			collectTextStroke.effectColor = claimStrokeColor;
			activeTop.gameObject.SetActive(true);
			activeBottom.gameObject.SetActive(true);
        }
        else
        {
            canCollect = false;
			collectTextStroke.effectColor = timerStrokeColor;
			activeTop.gameObject.SetActive(false);
			activeBottom.gameObject.SetActive(false);
        }

    }

    public void UpdateDecayOfFollowers()
    {
        bool updated = false;
        foreach (Characters.CharacterData cData in GameDataManager.Instance.CharacterList.GetAll())
        {
            // Characters that have not been purchased are skipped, so they never decay.
            if (!SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased(cData.key))
            {
                continue;
            }

            RivrData rData = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic[cData.key];
            DateTime lastPlayDate = SingletonBehaviour<PlayerDataManager>.Instance.GetLastPlayDateForKey(cData.key);
            DateTime currentDate = DateTime.Now;
            TimeSpan difference = currentDate - lastPlayDate;

            int decayInterval = 24;
            if (difference.TotalHours >= decayInterval)
            {
                int numtimes = (int)(difference.TotalHours / decayInterval);
                for (int i = 0; i < numtimes; i++)
                {
                    int maxfollowers = (int)SingletonBehaviour<RivrDataManager>.Instance.rivrUpgradeList.baseMaxFollowers + (int)SingletonBehaviour<RivrDataManager>.Instance.GetBonusFollowerLimit(cData.key);
                    int followers = rData.F;
                    double percentEffect = (maxfollowers / 100) + (followers / 100) + 1;
                    double reduction = (1d - SingletonBehaviour<RivrDataManager>.Instance.GetBonusPercentReduceDecay(cData.key));
                    percentEffect *= reduction;
                    SingletonBehaviour<RivrDataManager>.Instance.AddFollowersForKey(cData.key, -(int)percentEffect);
                    // The last play date is moved to now, so the next check measures from this
                    // moment and any leftover part of a day is not carried over.
                    SingletonBehaviour<PlayerDataManager>.Instance.SetLastPlayDateForKey(cData.key, currentDate);
                }
                updated = true;
            }
        }

        // The save data is written only if at least one character decayed.
        if (updated)
        {
            SingletonBehaviour<PlayerDataManager>.Instance.Save();
        }
    }

    public override void DidFocus()
    {
        base.DidFocus();
        // Rows are rebuilt on every focus. The old children are destroyed immediately, so they do
        // not sit alongside the new rows for a frame.
        this.container.ClearAllChildrenImmediate();

        foreach (Characters.CharacterData cData in GameDataManager.Instance.CharacterList.GetAll())
        {
            GameObject instance = Instantiate(rivrItemPrefab, container);
            RivrItem item = instance.GetComponent<RivrItem>();
            RivrData rData = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic[cData.key];

            item.itemDelegate = this;
            item.key = cData.key;
            item.nameText.text = Localizer.GetText(Localizer.GetCharacterNickname(cData.key + ".default"));
            item.followerCountText.text = string.Empty + rData.F.ToString("n0");

            bool itemIsLocked = !SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased(cData.key);
            // Locked rows get no badge count.
            if (!itemIsLocked)
                item.SetNotifBadgeValueTo(SingletonBehaviour<RivrDataManager>.Instance.GetAffordableUpgrades(cData.key));

            // SetLocked must come before SetFollowerStatus and OnItemLoad, because both read the
            // lock state it sets.
            item.SetLocked(itemIsLocked);
            item.SetFollowerStatus(SingletonBehaviour<PlayerDataManager>.Instance.GetFollowerStatusForKey(cData.key));
            item.itemImage.sprite = cData.portrait;
            item.OnItemLoad();

            // The hourly rate is the base rate per follower times the follower count. For example,
            // 0.5 × 120 = 60, which RivrItem shows as "60.00".
            float coinTickRate = SingletonBehaviour<RivrDataManager>.Instance.rivrUpgradeList.baseCoinRatePerFollower * rData.F;
            item.SetCoinTickRate(coinTickRate);
        }
        DidLoadFrameDelayed();
    }
	void Start()
	{
	}

    /// <summary>
    /// Purchased characters open their profile. Otherwise a basic modal is shown with the
    /// "characterselect" target and the key.
    /// </summary>
    public void DidSelectItem(string key)
    {
		if (SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased(key)) {
			RowanMcpaddles.RMFrameManager.Instance.ShowRivrProfile(key);
		}
		else
		{
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.buy.character"), Localizer.GetText("prompts.buy.button"), "characterselect", key);
		}
    }

    /// <summary>
    /// An editor context-menu helper that draws a red ray at each row's position for 15 seconds.
    /// </summary>
    [ContextMenu("DRAW ARROWS")]
    public void DrawDebugItem()
    {
        var itemList= this.GetComponentsInChildren<RivrItem>();
        foreach (RivrItem item in itemList)
        {
            Debug.DrawRay(item.transform.position, Vector3.forward, Color.red, 15f);
        }
    }
}
