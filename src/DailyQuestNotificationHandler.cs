/*
 * StartDailyQuestTracking records which quests already met their target. Each later
 * PushDailyQuestProgress adds a quest to CompletedQuests the first time it meets its target after
 * that. StopDailyQuestTracking ends this and empties the list. Quests are keyed by instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Util;
using Stats;

/// <summary>
/// Watches the three daily quests during a run; at the end of the run it notes the quests the run
/// completed (CompletedQuests) until the quest list is shown.
/// </summary>
public class DailyQuestNotificationHandler : SingletonBehaviour<DailyQuestNotificationHandler>
{
    public List<DailyQuest> CompletedQuests = new List<DailyQuest>();
    readonly Dictionary<DailyQuest, bool> _doneAtStart = new Dictionary<DailyQuest, bool>();
    bool _tracking;

    DailyQuest[] Quests()
    {
        StatManager stats = SingletonBehaviour<StatManager>.Instance;
        return new[] { stats.DailyQuest1, stats.DailyQuest2, stats.DailyQuest3 };
    }

    public void StartDailyQuestTracking()
    {
        _tracking = true;
        _doneAtStart.Clear();
        foreach (DailyQuest quest in Quests())
        {
            if (quest != null)
            {
                // Quests already done here are never reported.
                _doneAtStart[quest] = quest.Progress >= quest.Target;
            }
        }
    }

    public void PushDailyQuestProgress()
    {
        if (!_tracking)
        {
            return;
        }
        foreach (DailyQuest quest in Quests())
        {
            bool wasDone;
            if (quest != null && quest.Progress >= quest.Target && _doneAtStart.TryGetValue(quest, out wasDone) && !wasDone)
            {
                _doneAtStart[quest] = true;
                CompletedQuests.Add(quest);
                Debug.LogFormat("Daily quest completed: {0}", quest);
            }
        }
    }

    public void StopDailyQuestTracking()
    {
        _tracking = false;
        // Read CompletedQuests before this call, since it empties the list.
        CompletedQuests.Clear();
    }
}
