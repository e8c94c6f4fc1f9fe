/*
 * Keeps an achievement counter whose value is stored in PlayerDataManager under Id rather than in
 * this object, so objects sharing an Id share progress. OnTrigger updates it according to Mode.
 */
using System;
using Lanretor.Util;

namespace Stats
{
    /// <summary>
    /// A counter kept in the save that achievements read. Mode "Sum" adds trigger values, "Max"
    /// keeps the best value, "Owned" counts the owned characters.
    /// </summary>
    [Serializable]
    public class AchievementTally
    {
        public string Id;
        public StatTriggers Trigger;
        public string Mode = "Sum";

        /// <summary>
        /// Each read and write goes to PlayerDataManager; += reads, adds and writes back.
        /// </summary>
        public double Progress
        {
            get { return SingletonBehaviour<PlayerDataManager>.Instance.GetAchievementTallyProgress(Id); }
            set { SingletonBehaviour<PlayerDataManager>.Instance.SetAchievementTallyProgress(Id, value); }
        }

        public void OnTrackerIncrement(int value)
        {
            Progress += value;
        }

        internal void OnTrigger(int value)
        {
            if (Mode == "Max")
            {
                // Max only raises Progress: with Progress 12, a trigger of 8 leaves 12.
                Progress = Math.Max(Progress, value);
            }
            else if (Mode == "Owned")
            {
                // Owned ignores value and recounts purchased characters from zero, so repeated
                // triggers give the same count.
                int owned = 0;
                foreach (Characters.CharacterData character in GameDataManager.Instance.CharacterList.GetAll())
                {
                    if (SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterPurchased(character.key))
                    {
                        owned++;
                    }
                }
                Progress = owned;
            }
            else
            {
                // Any other Mode string, Sum included, adds value to Progress.
                OnTrackerIncrement(value);
            }
        }
    }
}
