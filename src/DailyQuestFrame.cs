/*
 * Lists the three daily quest slots as item rows built from the StatManager's quests. Start builds
 * the list with staggered pop animations, focusing rebuilds it at once, and a claim from any row
 * rebuilds it without animation. The delayed builds open the watch-ad quest frame when all three
 * slots count as complete. Rows report claims back through IDailyQuestSource.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using NorriZo;
using Lanretor;
using Lanretor.Util;

public class DailyQuestFrame : ScalingFrame, IDailyQuestSource
{
	public GameObject dailyQuestItemPrefab;
	public Transform container;

    private List<DailyQuestItem> questItems;

    private Animator _animator;

    /// <summary>
    /// Adds 5 progress to every assigned quest, then refreshes the existing rows in place instead
    /// of rebuilding them.
    /// </summary>
    public void DidPressAddProgress()
    {
        if(SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest1 != null)
            SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest1.OnTrackerIncrement(5);
        if(SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest2 != null)
            SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest2.OnTrackerIncrement(5);
        if(SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest3 != null)
            SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest3.OnTrackerIncrement(5);

        foreach(DailyQuestItem quest in questItems)
        {
            quest.SetUIValues();
        }
    }

    protected override void DidShow()
    {
        base.DidShow();
        // Daily quest notification tracking stops once the frame is shown.
        SingletonBehaviour<DailyQuestNotificationHandler>.Instance.StopDailyQuestTracking();
    }

	// Use this for initialization
	public void Start () {
        RefreshQuestList();
        _animator = GetComponent<Animator>();
    }


    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public override void DidFocus()
    {
        base.DidFocus();

        RefreshQuestListWithoutAds();
    }

    /// <summary>
    /// Returns true when the slot counts as complete: its reward is claimed, it holds no quest, or it
    /// is still locked. Slots 2 and 3 stay locked at 500 and 1000 until purchased.
    /// </summary>
    private bool CreateQuestItemFrame(int questNumber, Stats.DailyQuest quest, bool willAnimate = true)
    {
        // The row joins questItems before the lock check, so locked rows are refreshed too.
        // Initialize runs before Lock, so Lock's locked state replaces the active state that
        // Initialize sets.
        GameObject go = Instantiate(dailyQuestItemPrefab, container);
        DailyQuestItem item = go.GetComponent<DailyQuestItem>();
        Animator animator = go.GetComponent<Animator>();
        if (item == null)
        {
            Debug.LogError("Failed to load DailyQuestItem component", go);
            // A prefab without DailyQuestItem counts as not complete.
            return false;
        }
        questItems.Add(item);

        item.itemDelegate = this;
        item.Initialize(quest, questNumber);
        if (willAnimate){
            animator.SetTrigger("Pop");
        }

        if (questNumber == 2 && !SingletonBehaviour<PlayerDataManager>.Instance.IsSlot2Purchased())
        {
            item.Lock(Stats.StatManager.SLOT2_PRICE);
            return true;
        }
        if (questNumber == 3 && !SingletonBehaviour<PlayerDataManager>.Instance.IsSlot3Purchased())
        {
            item.Lock(Stats.StatManager.SLOT3_PRICE);
            return true;
        }


        return quest == null || quest.RewardClaimed;
    }

    /// <summary>
    /// Lets Invoke reach the base implementation by name; invoking "DidPressBack" would call this
    /// override again.
    /// </summary>
    private void BaseBack()
    {
        base.DidPressBack();
    }

    public override void DidPressBack()
    {
        _animator.SetTrigger("Exit");
        // The base back runs 0.25 seconds later, after the Exit animation trigger.
        Invoke("BaseBack", 0.25f);
    }

    public void RefreshQuestList(bool willAnimate = true)
    {
        StartCoroutine(refreshListCoroutine(willAnimate));
    }

    private IEnumerator refreshListCoroutine(bool willAnimate = true)
    {
        int completedQuests = 0;
        float delaySeconds = 0.1f;

        // Each wait is 0.1 seconds, so an animated build adds rows about 0.1, 0.2 and 0.3 seconds
        // after the call.
        if (willAnimate)
        {
            yield return new WaitForSeconds(delaySeconds);
        }
        // Cleared just before the first item, so a list built meanwhile (DidFocus) is replaced.
        // Destroy is deferred to the end of the frame. Without animation, the old items still
        // exist while the new ones are added.
        foreach (Transform child in container.transform)
			Destroy(child.gameObject);
        questItems = new List<DailyQuestItem>();
        if (CreateQuestItemFrame(1, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest1, willAnimate))
            completedQuests++;
        if (willAnimate)
        {
            yield return new WaitForSeconds(delaySeconds);
        }
        if (CreateQuestItemFrame(2, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest2, willAnimate))
            completedQuests++;
        if (willAnimate)
        {
            yield return new WaitForSeconds(delaySeconds);
        }
        if (CreateQuestItemFrame(3, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest3, willAnimate))
            completedQuests++;

        // Example: slot 1 claimed and slots 2 and 3 still locked gives 3, so the watch-ad quest
        // frame opens.
        if (completedQuests == 3)
        {
            RMFrameManager.Instance.ShowWatchAdQuest();
        }

        yield return null;
    }

    /// <summary>
    /// Builds all three rows within one call, each with its pop animation, and never opens the
    /// watch-ad quest frame.
    /// </summary>
    public void RefreshQuestListWithoutAds()
    {
        foreach (Transform child in container.transform)
            Destroy(child.gameObject);

        int completedQuests = 0;
        questItems = new List<DailyQuestItem>();

        if (CreateQuestItemFrame(1, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest1))
            completedQuests++;
        if (CreateQuestItemFrame(2, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest2))
            completedQuests++;
        if (CreateQuestItemFrame(3, SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest3))
            completedQuests++;
    }

    public void DidClaimQuest()
    {
        // Called by a row after its claim. The rebuild is immediate but, unlike focus, can open
        // the watch-ad quest frame.
        RefreshQuestList(false);
    }
}
