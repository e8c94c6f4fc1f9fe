/*
 * Loads the tally, achievement and daily quest definitions from Resources/Stats.json on each Reset
 * and links each achievement to its tally. It keeps three DailyQuest fields in step with the three
 * quest slots saved in PlayerDataManager. Reset also handles a new day: it resets the post-game ad
 * views and draws fresh quests for slot 0 and each purchased slot. Trigger routes a game event to
 * the matching tallies, reporting achievements it newly completes, and to the matching bound
 * quests. Every change to a slot's saved quest is followed by BindQuests, because the DailyQuest
 * fields are clones built from the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lanretor.Util;
using Newtonsoft.Json.Linq;

namespace Stats
{
    /// <summary>
    /// Achievements and daily quests, defined in Resources/Stats.json, with their progress in the
    /// save. Built in Start and again by Reset; a new day brings new quests and refills the daily
    /// post-game ads.
    /// </summary>
    public class StatManager : SingletonBehaviour<StatManager>
    {
        /// <summary>
        /// Coin prices of the second and third quest slots (indexes 1 and 2); slot 0 is always
        /// open.
        /// </summary>
        public const int SLOT2_PRICE = 500;
        public const int SLOT3_PRICE = 1000;

        public Dictionary<string, AchievementTally> AchievementTallies = new Dictionary<string, AchievementTally>();
        public Dictionary<string, Achievement> Achievements = new Dictionary<string, Achievement>();
        public DailyQuest DailyQuest1;
        public DailyQuest DailyQuest2;
        public DailyQuest DailyQuest3;

        /// <summary>
        /// Definitions matched by Key to the saved slot infos; NewQuest draws from them and
        /// QuestInSlot clones them for each slot.
        /// </summary>
        List<DailyQuest> _questDefinitions = new List<DailyQuest>();

        PlayerDataManager Data
        {
            get { return SingletonBehaviour<PlayerDataManager>.Instance; }
        }

        void Start()
        {
            Reset();
        }

        public void Reset()
        {
            // The file is read again on every call, and a missing file throws here.
            JObject root = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Stats.json")));
            AchievementTallies = new Dictionary<string, AchievementTally>();
            foreach (AchievementTally tally in root["Tallies"].ToObject<List<AchievementTally>>())
            {
                // A duplicate tally Id keeps the later entry.
                AchievementTallies[tally.Id] = tally;
            }
            List<Achievement> achievements = root["Achievements"].ToObject<List<Achievement>>();
            Achievements = new Dictionary<string, Achievement>();
            foreach (Achievement achievement in achievements)
            {
                // Throws KeyNotFoundException when an achievement names a tally that is not in
                // Tallies.
                achievement.tally = AchievementTallies[achievement.Tally];
                // Counted over the full list, so three achievements sharing a tally each get
                // chainLength 3, even when two of them share an Id.
                achievement.chainLength = achievements.FindAll(a => a.Tally == achievement.Tally).Count;
                Achievements[achievement.Id] = achievement;
            }
            _questDefinitions = root["DailyQuests"].ToObject<List<DailyQuest>>();

            // Only the dates are compared, so the ad views reset on the first Reset of each
            // calendar day.
            if (Data.GetDailyPostGameAdDate().Date != DateTime.Today)
            {
                Data.SetDailyPostGameAdDate(DateTime.Today);
                Data.ResetDailyPostGameAdViews();
            }
            if (Data.GetDailyQuestDate().Date != DateTime.Today)
            {
                Data.SetDailyQuestDate(DateTime.Today);
                // NewQuest excludes every key still in any slot, including yesterday's quests that
                // are not yet replaced.
                NewQuest(0);
                if (Data.IsSlot2Purchased())
                {
                    NewQuest(1);
                }
                if (Data.IsSlot3Purchased())
                {
                    NewQuest(2);
                }
            }
            // Bound on every Reset, new day or not, so the DailyQuest fields match the save.
            BindQuests();
        }

        /// <summary>
        /// Feeds a game event to the tallies and the active quests listening to it; each achievement
        /// that reaches its target on it is recorded as completed.
        /// </summary>
        public void Trigger(StatTriggers trigger, int value = 1)
        {
            foreach (AchievementTally tally in AchievementTallies.Values)
            {
                if (tally.Trigger == trigger)
                {
                    // Progress before the increment makes the check below report only achievements
                    // this trigger crosses. With target 10, 8 plus 3 reports once; a later trigger
                    // starts at 11, which is not below 10, so nothing is reported again.
                    double before = tally.Progress;
                    tally.OnTrigger(value);
                    foreach (Achievement achievement in Achievements.Values)
                    {
                        if (achievement.tally == tally && before < achievement.Target && achievement.IsDone())
                        {
                            RMAnalyticsHelper.OnAchievementCompleted(new AchievementCompletedData());
                        }
                    }
                }
            }
            // An entry is null for an empty slot or for a saved key with no definition.
            foreach (DailyQuest quest in new[] { DailyQuest1, DailyQuest2, DailyQuest3 })
            {
                if (quest != null && quest.Trigger == trigger)
                {
                    quest.OnTrackerIncrement(value);
                }
            }
        }

        /// <summary>
        /// Replaces the first claimed quest of an open slot with a new one.
        /// </summary>
        public void AddNewQuest()
        {
            // Slot 0 always counts as open. Only the first empty or claimed open slot gets a new
            // quest, and nothing happens when no slot qualifies.
            DailyQuest[] quests = { DailyQuest1, DailyQuest2, DailyQuest3 };
            bool[] open = { true, Data.IsSlot2Purchased(), Data.IsSlot3Purchased() };
            for (int i = 0; i < 3; i++)
            {
                if (open[i] && (quests[i] == null || quests[i].RewardClaimed))
                {
                    NewQuest(i);
                    BindQuests();
                    return;
                }
            }
        }

        /// <summary>
        /// Buys slot 2 with a new quest; true when the slot is open (a slot already bought is
        /// neither charged nor given a new quest), false when the coins do not reach the price.
        /// </summary>
        public bool CheckUnlockSlot2()
        {
            if (Data.IsSlot2Purchased())
            {
                return true;
            }
            if (Data.GetCoins() < SLOT2_PRICE)
            {
                return false;
            }
            // Coins are taken before the slot flag and the quest are written.
            Data.ConsumeCoins(SLOT2_PRICE);
            Data.SetSlot2Purchased(true);
            NewQuest(1);
            BindQuests();
            RMAnalyticsHelper.OnQuestUpgradePurchased(new QuestUpgradePurchasedData());
            return true;
        }

        /// <summary>As CheckUnlockSlot2, for slot 3.</summary>
        public bool CheckUnlockSlot3()
        {
            if (Data.IsSlot3Purchased())
            {
                return true;
            }
            if (Data.GetCoins() < SLOT3_PRICE)
            {
                return false;
            }
            Data.ConsumeCoins(SLOT3_PRICE);
            Data.SetSlot3Purchased(true);
            NewQuest(2);
            BindQuests();
            RMAnalyticsHelper.OnQuestUpgradePurchased(new QuestUpgradePurchasedData());
            return true;
        }

        /// <summary>
        /// Puts a random quest, other than those now in the slots, into the slot.
        /// </summary>
        void NewQuest(int slot)
        {
            // Excludes the keys in all three saved slots, including the slot being replaced. If
            // every definition is excluded, the list is empty and the indexing below throws.
            List<DailyQuest> choices = _questDefinitions.FindAll(d =>
            {
                for (int i = 0; i < 3; i++)
                {
                    RMDailyQuestInfo other = Data.GetDailyQuestAtIndex(i);
                    if (other != null && other.Key == d.Key)
                    {
                        return false;
                    }
                }
                return true;
            });
            // Integer Range excludes its upper bound, so any index from 0 to Count - 1 can come
            // up.
            DailyQuest definition = choices[UnityEngine.Random.Range(0, choices.Count)];
            // Replaces the saved info as a whole, so the slot's progress and claim start from the
            // new object's values.
            Data.SetDailyQuestAtIndex(slot, new RMDailyQuestInfo
            {
                Key = definition.Key,
                Count = Data.AssignQuestCount(),
                CreationDate = DateTime.Now
            });
        }

        void BindQuests()
        {
            DailyQuest1 = QuestInSlot(0);
            DailyQuest2 = QuestInSlot(1);
            DailyQuest3 = QuestInSlot(2);
        }

        /// <summary>
        /// Returns null for an empty slot or for a key no longer in the definitions. ForSlot clones
        /// the definition, so each slot's quest reads its own save entry.
        /// </summary>
        DailyQuest QuestInSlot(int slot)
        {
            RMDailyQuestInfo info = Data.GetDailyQuestAtIndex(slot);
            if (info == null)
            {
                return null;
            }
            DailyQuest definition = _questDefinitions.Find(d => d.Key == info.Key);
            return definition == null ? null : definition.ForSlot(slot);
        }
    }
}
