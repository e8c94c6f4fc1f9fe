/*
 * Shows one achievement as a list row. Initialize stores the Achievement, and SetUIValues copies
 * its name, description, clamped progress, reward and four medal states into the widgets. Pressing
 * claim grants the reward through the achievement, spawns a coin burst when that succeeds, redraws
 * the row and notifies its delegate, which in AchievementsFrame rebuilds the whole list.
 */
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

using Stats;

public class AchievementsItem : MonoBehaviour
{
    [SerializeField]
    private Text achievementName;
    [SerializeField]
    private Text achievementDescription;
    [SerializeField]
    private RivrUpgradeProgressBar progressBar;
    [SerializeField]
    private Text reward;
    [SerializeField]
    private Text reward2;

    [SerializeField]
    private Image bronzeMedal;
    [SerializeField]
    private Image silverMedal;
    [SerializeField]
    private Image goldMedal;
    [SerializeField]
    private Image platinumMedal;

    [SerializeField]
    private Sprite emptyMedalSprite;
    [SerializeField]
    private Sprite bronzeSprite;
    [SerializeField]
    private Sprite silverSprite;
    [SerializeField]
    private Sprite goldSprite;
    [SerializeField]
    private Sprite platinumSprite;

    [SerializeField]
    private GameObject coinObject;
    [SerializeField]
    private GameObject rewardObject;
    [SerializeField]
    private GameObject claimButton;

    private Achievement assignedAchievement;

    /// <summary>
    /// Must be assigned before OnClaimPressed runs, because it is dereferenced without a null
    /// check.
    /// </summary>
    public IAchievementSource itemDelegate;
    [SerializeField]
    private CoinRewardBurst coinRewardBurst;
    
    public void Initialize(Achievement achievement)
    {
        this.assignedAchievement = achievement;

        SetUIValues();
    }

    public void OnClaimPressed()
    {
        // The coin burst, sized to Reward and spawned at the claim button, only follows a
        // successful claim. The redraw and the delegate call run either way.
        if (this.assignedAchievement.ClaimReward())
        {
            SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst(claimButton.transform.position, this.assignedAchievement.Reward);
            claimButton.SetActive(false);
        }
        SetUIValues();
        itemDelegate.DidClaimAchievement();
    }

    public void SetUIValues()
    {
        // Before Initialize there is nothing to show, so a redraw does nothing.
        if (assignedAchievement == null)
        {
            return;
        }
        int progress = assignedAchievement.GetProgress();
        int target = assignedAchievement.GetTarget();
        bool isDone = assignedAchievement.IsDone();

        achievementName.text = Localizer.GetText(this.assignedAchievement.Name);
        achievementDescription.text = Localizer.GetFormattedText(this.assignedAchievement.Description, this.assignedAchievement.DescriptionValue);
        // Progress is clamped to the target: 12 of 10 shows as 10/10, and a negative value shows
        // as 0.
        progressBar.SetProgress(Mathf.Clamp(progress, 0, target), target);
        reward.text = this.assignedAchievement.Reward.ToString();
        reward2.text = this.assignedAchievement.Reward.ToString();

        SetUIMedal(bronzeMedal, this.assignedAchievement.Bronze, this.bronzeSprite);
        SetUIMedal(silverMedal, this.assignedAchievement.Silver, this.silverSprite);
        SetUIMedal(goldMedal, this.assignedAchievement.Gold, this.goldSprite);
        SetUIMedal(platinumMedal, this.assignedAchievement.Platinum, this.platinumSprite);

        // Not done shows the coin and the reward with no claim button. Done but unclaimed shows
        // the coin and the claim button. Done and claimed hides all three.
        coinObject.SetActive(!(this.assignedAchievement.RewardClaimed && isDone));
        claimButton.SetActive(!this.assignedAchievement.RewardClaimed && isDone);
        rewardObject.SetActive(!isDone);
    }
    /// <summary>
    /// HIDE hides the medal. SHOWN_ACTIVE and SHOWN_INACTIVE always use the filled and empty
    /// sprites. SHOWN_MAIN is filled only once the reward is claimed. Any other value leaves the
    /// medal unchanged.
    /// </summary>
    private void SetUIMedal(Image medal, AchievementListItem.MedalStatus status, Sprite activeSprite)
    {
        switch (status)
        {
            case AchievementListItem.MedalStatus.HIDE:
                medal.gameObject.SetActive(false);
                break;
            case AchievementListItem.MedalStatus.SHOWN_ACTIVE:
                medal.gameObject.SetActive(true);
                medal.sprite = activeSprite;
                break;
            case AchievementListItem.MedalStatus.SHOWN_INACTIVE:
                medal.gameObject.SetActive(true);
                medal.sprite = emptyMedalSprite;
                break;
            case AchievementListItem.MedalStatus.SHOWN_MAIN:
                medal.gameObject.SetActive(true);
                if (this.assignedAchievement.RewardClaimed)
                {
                    medal.sprite = activeSprite;
                }
                else
                {
                    medal.sprite = emptyMedalSprite;       
                }
                break;
        }
    }
}
