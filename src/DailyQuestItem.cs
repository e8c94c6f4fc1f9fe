/*
 * Shows one daily quest slot, either as a locked panel with its unlock price or as an active panel
 * with name, description, progress and reward. Claiming plays effects, claims the reward and, half
 * a second later, tells the owning list to rebuild. Unlocking goes through the StatManager and
 * re-initializes the row with that slot's quest.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using NorriZo;
using Lanretor.Util;
using Stats;

public class DailyQuestItem : MonoBehaviour
{
    [SerializeField]
    private Text questName;
    [SerializeField]
    private Text questDescription;
    [SerializeField]
    private Text reward;
    [SerializeField]
    private Text reward2;
    [SerializeField]
    private RivrUpgradeProgressBar progressBar;
    [SerializeField]
    private GameObject claimButton;
    [SerializeField]
    private GameObject doneMarker;
    [SerializeField]
    private GameObject lockedObject;
    [SerializeField]
    private GameObject activeObject;
    [SerializeField]
    private Text unlockCost;

    private DailyQuest assignedQuest;
    private int slotNumber;

    public IDailyQuestSource itemDelegate;
    [SerializeField]
    private CoinRewardBurst coinRewardBurst;
    [SerializeField]
    private ParticleSystem newDailyQuestParticles;

    public void Initialize(DailyQuest quest, int slot)
    {
        assignedQuest = quest;
        // OnSlotUnlock uses the slot number to choose between slot 2 and slot 3.
        slotNumber = slot;

        lockedObject.SetActive(false);
        activeObject.SetActive(true);

        SetUIValues();
    }

    public void Lock(int price)
    {
        unlockCost.text = price.ToString();
        lockedObject.SetActive(true);
        activeObject.SetActive(false);
    }

    public void OnClaimPressed()
    {
        newDailyQuestParticles.Play();
        SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst(transform.position, assignedQuest.Reward, -20f);
        // Hidden at once, so the button cannot be pressed again during the 0.5 second delay.
        claimButton.SetActive(false);
        assignedQuest.ClaimReward();
        // The delegate's rebuild therefore starts 0.5 seconds after the coin burst.
        Invoke("ClaimActions", 0.5f);
    }

    void ClaimActions()
    {
        SetUIValues();
        itemDelegate.DidClaimQuest();
    }

    public void OnSlotUnlock()
    {
        if (slotNumber == 2)
        {
            // On failure, a not-enough-coins modal points the player to the "inapp" frame. On
            // success, the row reloads slot 2's quest from the StatManager.
            if (SingletonBehaviour<Stats.StatManager>.Instance.CheckUnlockSlot2())
            {
                Unlock();
                Initialize(SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest2, 2);
            }
            else
            {
                RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.notenoughcoins"), Localizer.GetText("prompts.navigate.shop"), "inapp");
            }
        }
        if(slotNumber == 3)
        {
            if (SingletonBehaviour<Stats.StatManager>.Instance.CheckUnlockSlot3())
            {
                Unlock();
                Initialize(SingletonBehaviour<Stats.StatManager>.Instance.DailyQuest3, 3);
            }
            else
            {
                RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.notenoughcoins"), Localizer.GetText("prompts.navigate.shop"), "inapp");
            }
        }
    }

    void Unlock()
    {
        newDailyQuestParticles.Play();
        lockedObject.SetActive(false);
        activeObject.SetActive(true);
    }

    public void SetUIValues()
    {
		if (assignedQuest == null)
		{
			// A slot without a quest has nothing to claim.
			claimButton.SetActive(false);
			return;
		}

        questName.text = Localizer.GetText(assignedQuest.Category);
        questDescription.text = Localizer.GetFormattedText(assignedQuest.Description, assignedQuest.Target.ToString());
        // Progress is clamped into 0..Target for the bar; for example, 7 with a target of 5 shows
        // a full 5 of 5.
        progressBar.SetProgress(Mathf.Clamp(assignedQuest.Progress, 0, assignedQuest.Target), assignedQuest.Target);
		reward.text = assignedQuest.Reward.ToString();
        reward2.text = assignedQuest.Reward.ToString();
        // Shown once progress reaches the target, then hidden again below if the reward is already
        // claimed, so it appears only for a finished, unclaimed quest.
        claimButton.SetActive(assignedQuest.Progress >= assignedQuest.Target);
        doneMarker.SetActive(assignedQuest.RewardClaimed);

        if(assignedQuest.RewardClaimed)
        {
            claimButton.SetActive(false);
        }
    }
}
