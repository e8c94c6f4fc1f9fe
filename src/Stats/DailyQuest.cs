using System;
using Lanretor.Util;
using Newtonsoft.Json;

namespace Stats
{
    /// <summary>
    /// A daily quest definition, and, bound to a slot (0 to 2), the quest in that slot; progress
    /// and the claim live in the slot's RMDailyQuestInfo in the save.
    /// </summary>
    [Serializable]
    public class DailyQuest
    {
        public string Key;
        public StatTriggers Trigger;
        public int Target;
        public int Reward;
        public string Category;
        public string Description;

        [JsonIgnore] internal int slot;

        RMDailyQuestInfo Info
        {
            get { return SingletonBehaviour<PlayerDataManager>.Instance.GetDailyQuestAtIndex(slot); }
        }

        public int Progress
        {
            get { return Info.Progress; }
        }

        public bool RewardClaimed
        {
            get { return Info.IsClaimed; }
        }

        internal DailyQuest ForSlot(int index)
        {
            DailyQuest quest = (DailyQuest)MemberwiseClone();
            quest.slot = index;
            return quest;
        }

        /// <summary>
        /// Adds progress; reaching the target reports the quest completed.
        /// </summary>
        public void OnTrackerIncrement(int value)
        {
            if (RewardClaimed || Progress >= Target)
            {
                return;
            }
            Info.Progress += value;
            if (Progress >= Target)
            {
                SingletonBehaviour<PlayerDataManager>.Instance.SetDailyQuestCompleted(slot);
            }
        }

        public bool ClaimReward()
        {
            if (RewardClaimed || Progress < Target)
            {
                return false;
            }
            SingletonBehaviour<PlayerDataManager>.Instance.ClaimQuestReward(slot, Reward);
            return true;
        }
    }
}
