/*
 * Achievement definitions are read from JSON, then StatManager.Reset links each one to a shared
 * AchievementTally and to the size of its chain. Progress, completion and the medal display all
 * read that tally, while the claim flag and the coins live in PlayerDataManager. ClaimReward needs
 * the achievement done and not yet claimed. It marks the claim, notes the coin balance before the
 * reward, adds the coins, then reports to analytics.
 */
using System;
using Lanretor.Util;
using Newtonsoft.Json;
using MedalStatus = AchievementListItem.MedalStatus;

namespace Stats
{
    /// <summary>
    /// One step of an achievement chain: done when its tally reaches the target. Steps of a chain
    /// share a tally; Medal is the step's place (0 bronze to 3 platinum).
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public string Id;
        public string Tally;
        public int Target;
        public int Reward;
        public string Name;
        public string Description;
        public string Prerequisite = "";
        public int Medal;

        /// <summary>
        /// Not serialized; StatManager.Reset sets it to the tally whose Id equals Tally, so reading
        /// progress needs that binding first.
        /// </summary>
        [JsonIgnore] internal AchievementTally tally;
        /// <summary>
        /// Number of achievements that share this Tally id, this one included; MedalFor hides every
        /// step at or past it.
        /// </summary>
        [JsonIgnore] internal int chainLength;

        public string DescriptionValue
        {
            get { return Target.ToString("n0"); }
        }

        public bool RewardClaimed
        {
            get { return SingletonBehaviour<PlayerDataManager>.Instance.GetAchievementClaimStatus(Id); }
        }

        public MedalStatus Bronze { get { return MedalFor(0); } }
        public MedalStatus Silver { get { return MedalFor(1); } }
        public MedalStatus Gold { get { return MedalFor(2); } }
        public MedalStatus Platinum { get { return MedalFor(3); } }

        public int GetProgress()
        {
            // The cast drops the fraction of the tally's double progress, so 9.7 reads as 9 and
            // does not yet meet a target of 10.
            return (int)tally.Progress;
        }

        public int GetTarget()
        {
            return Target;
        }

        public bool IsDone()
        {
            return GetProgress() >= Target;
        }

        /// <summary>
        /// Pays the reward once the achievement is done; false when not done or already claimed.
        /// </summary>
        public bool ClaimReward()
        {
            if (!IsDone() || RewardClaimed)
            {
                return false;
            }
            SingletonBehaviour<PlayerDataManager>.Instance.SetAchievementClaim(Id, true);
            // Taken before AddCoins, so GameManager holds the balance as it was before this
            // reward.
            SingletonBehaviour<GameManager>.Instance.coinsBeforeGain = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();
            SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(Reward);
            RMAnalyticsHelper.OnAchievementRewardClaimed(new AchievementRewardClaimedData());
            return true;
        }

        /// <summary>
        /// Example: with a chain of 3 and Medal 1, step 0 gives SHOWN_ACTIVE, step 1 SHOWN_MAIN,
        /// step 2 SHOWN_INACTIVE and step 3 HIDE.
        /// </summary>
        MedalStatus MedalFor(int step)
        {
            if (step >= chainLength)
            {
                return MedalStatus.HIDE;
            }
            if (step == Medal)
            {
                return MedalStatus.SHOWN_MAIN;
            }
            return step < Medal ? MedalStatus.SHOWN_ACTIVE : MedalStatus.SHOWN_INACTIVE;
        }
    }
}
