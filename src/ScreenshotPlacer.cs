/*
 * Placer that keeps its object out of trial runs: on each game start it returns a placed instance
 * if a trial is running, and Replace places nothing during a trial.
 */
using Lanretor.Recycler;
using Lanretor.Util;
using Lanretor.Events;
using UnityEngine;
using UniversalEvents;

public class ScreenshotPlacer : RecyclablePlacer {
    public void OnEnable() {
        SingletonBehaviour<EventManager>.Instance.AddListener<GameDidStartEvent>(OnGameStart);
    }

    public void OnDisable() {
        EventManager eventManager = SingletonBehaviour<EventManager>.Instance;
        // Unity's null check is also true for a destroyed manager, so removal is skipped when none
        // is available.
        if (eventManager != null) {
            eventManager.RemoveListener<GameDidStartEvent>(OnGameStart);
        }
    }

    public void OnGameStart(GameDidStartEvent gameEvent) {
        OnSpawnCheck();
    }

    public void OnSpawnCheck() {
        if (instance && SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
            Return();
            instance = null;
        }
    }
    public override void Replace() {
        if (!SingletonBehaviour <PlayerDataManager>.Instance.IsRunningTrial()) {
            base.Replace();
        }
    }
}//ScreenshotPlacer
