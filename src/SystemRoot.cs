/*
 * Runs the game's startup and reload flow as one finite state machine that Start builds. Each
 * state's action starts a promise chain of one-frame waits, scene loads, loading-screen updates
 * and manager calls. Most chains end by sending the event that moves to the next state. The path
 * runs Splash, MainLoad, TransitionLoad and then Game. From Game or Replay, global events raised
 * elsewhere start a restart, replay, hard reset or data reload, and those states lead back to
 * Game. Coroutines bridge Unity's frame-based waits into the Deferred/Promise objects that the
 * chains consume.
 */
using System.Collections;
using DG.Tweening;
using Lanretor.Asset;
using Lanretor.Events;
using Lanretor.Util;
using Lanretor.Objectives;
using Lanretor.Data;
using RowanMcpaddles;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniversalEvents;
using uPromise;
using Common.Fsm;
using Common.Audio;
using Lanretor.Utility;
using Stats;
using Lanretor.PlayFab;

public class SystemRoot : MonoBehaviour
{
    /// <summary>
    /// Event names passed to SystemFsm.SendEvent. RESTART, REPLAY, HARD_RESET and RELOAD_GAME_DATA
    /// also name states, so the same string serves AddState and AddTransition.
    /// </summary>
    const string SPLASH_ENDED = "SplashEnded";
    const string PLAYFAB_SYNCED = "PlayFabSynced";
    const string LOAD_FINISHED = "LoadFinished";
    const string RESTART = "Restart";
    const string RESTART_FINISHED = "RestartFinished";
    const string REPLAY = "Replay";
    const string HARD_RESET = "HardReset";
    const string RELOAD_GAME_DATA = "ReloadGameData";
    const string ON_RELOAD_FINISHED = "OnReloadFinished";

    /// <summary>
    /// Inspector references that the state actions use directly, with no null checks, so they must
    /// be set on the scene object.
    /// </summary>
    [SerializeField]
    GameDataManager gameDataManager = default;
    [SerializeField]
    AudioManager audioManager = default;
    [SerializeField]
    LoadingSceneRoot loading = default;

    [SerializeField]
    public SkeletonGraphic titleLogo;

    /// <summary>
    /// Seconds the WaitForReload state keeps the loading screen up before it moves on by itself. An
    /// OnReloadFinished event can end the wait sooner.
    /// </summary>
    [SerializeField]
    float loadTimeoutDuration = 7f;

    /// <summary>
    /// Built once by PrepareFsm in Start. The listeners and state actions change state only by
    /// sending events to it.
    /// </summary>
    Fsm SystemFsm;

    /// <summary>
    /// Declares every state with its action, then wires the transitions and starts in Splash. It
    /// must run before any listener fires, since the listeners send events to SystemFsm.
    /// </summary>
    void PrepareFsm()
    {
        SystemFsm = new Fsm("SystemFsm");

        FsmState initialState = SystemFsm.AddState("Splash");
        FsmState mainLoadState = SystemFsm.AddState("MainLoad");
        // The state is named "TransitionLoad" while the variable is mainLobbyState; log lines show
        // the state name.
        FsmState mainLobbyState = SystemFsm.AddState("TransitionLoad");
        FsmState gameState = SystemFsm.AddState("Game");
        FsmState restartState = SystemFsm.AddState(RESTART);
        FsmState replayState = SystemFsm.AddState(REPLAY);
        FsmState hardResetState = SystemFsm.AddState(HARD_RESET);
        FsmState waitForReloadState = SystemFsm.AddState("WaitForReload");
        FsmState reloadGameState = SystemFsm.AddState(RELOAD_GAME_DATA);

        // Each action starts its chain and returns at once. The chain begins with a one-frame
        // wait, so the "entered" log below prints before any step of the chain runs.
        initialState.AddAction(new FsmDelegateAction(initialState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ =>
            {
                // Listeners are registered before any service scene loads, so MainLoad can later
                // be left through the PLAYFAB_SYNCED event.
                InitializeServiceListeners();
            })
            .Then(_ => this.PlaySplashPromise())
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} Promise Completed", owner.GetName());
                SystemFsm.SendEvent(SPLASH_ENDED);
            });

            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
            Debug.LogFormat("[Lanretor] FileHelper: {0} | Application: {1}", FileHelper.GetPersistentDataPath(), Application.persistentDataPath);
        }));

        // Sends no event of its own: the machine stays here until the PlayFabSyncFinished listener
        // sends PLAYFAB_SYNCED.
        mainLoadState.AddAction(new FsmDelegateAction(mainLoadState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.loading.ShowPromise())
            .Then(_ => this.loading.SetLog(Localizer.GetText("loading.audio")))
            .Then(_ => this.audioManager.LoadLocalPromise())
            .Then(_ => this.loading.SetLog(Localizer.GetText("loading.data")))
            .Then(_ => this.gameDataManager.LoadPromise())
            .Then(_ => this.loading.SetGameVersion(string.Format(Localizer.GetText("loading.version"), GameDataManager.Instance.RawGameVersion)))
            .Then(_ => this.LoadScenePromise("OnlineServices", LoadSceneMode.Additive, "loading.scene.onlineservices"))
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} Promise Completed", owner.GetName());
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Loads the remaining service scenes additively, one at a time, with frame gaps in
        // between, then sends LOAD_FINISHED.
        mainLobbyState.AddAction(new FsmDelegateAction(mainLobbyState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.LoadScenePromise("PurchaseServices", LoadSceneMode.Additive, "loading.scene.puchaseservices"))
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("DeltaDNAServices", LoadSceneMode.Additive, "loading.scene.deltadna"))
            .Then(_ => this.loading.SetLog(Localizer.GetText("loading.online")))
            .Then(_ => this.UpdateLoadingScreenPlayfabID())
            .Then(_ => this.audioManager.LoadOnlinePromise())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("GameServices", LoadSceneMode.Additive, "loading.scene.gameservices"))
            .Then(_ =>
            {
                // trial was ended when home was set, end trial again in case not synced from home load in time
                if (PlayerDataManager.Instance.IsRunningTrial())
                {
                    PlayerDataManager.Instance.EndTrial();
                }
            })
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} Promise Completed", owner.GetName());
                SystemFsm.SendEvent(LOAD_FINISHED);
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Entered first from TransitionLoad and again after each Restart, HardReset or
        // ReloadGameData run, so this chain loads the Game scene afresh every time.
        gameState.AddAction(new FsmDelegateAction(gameState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.LoadScenePromise("Game", LoadSceneMode.Single, "loading.scene.game"))
            .Then(_ => this.EndFramePromise())
            .Then(_ =>
            {
                audioManager.SetGameListener();
            })
            .Then(_ =>
            {
                LeaderboardManager.Instance.FetchHighScores();
            })
            .Then(_ =>
            {
                // For example, if testMode is false and the initial tutorial is still active, the
                // tutorial frame shows instead of the coin and main menu frame.
                if (Tutorial.TutorialManager.Instance.testMode || !GameDataManager.Instance.IsInitialTutorialActive)
                {
                    RMFrameManager.Instance.ShowCoinAndMainMenuFrame();
                }
                else
                {
                    RMFrameManager.Instance.ShowTutorialFrame();
                }
                // These reload events go out after the frame choice and before the loading screen
                // hides.
                EventManager.Instance.TriggerEvent(new UniversalEvents.CharacterReloadEvent());
                EventManager.Instance.TriggerEvent(new UniversalEvents.MapReloadEvent());
            })
            .Then(_ => this.loading.MoveUpLogo())
            .Then(_ => this.loading.HidePromise())
            .Finally(_ =>
            {
                // LoadingScreenEnded is raised in Finally, after the logo move and the hide steps.
                EventManager.Instance.TriggerEvent(new UniversalEvents.LoadingScreenEnded());
                Debug.LogFormat("SystemRoot::{0} Promise Completed", owner.GetName());
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Shows the loading screen, hides all frames, swaps to the system audio listener, then
        // replaces every scene with SceneReseter and collects garbage.
        restartState.AddAction(new FsmDelegateAction(restartState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.loading.ShowPromise())
            .Then(_ => this.UpdateLoadingScreenPlayfabID())
            .Then(_ => RMFrameManager.Instance.HideAll(true))
            .Then(_ => audioManager.SetSystemListener())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("SceneReseter", LoadSceneMode.Single, "loading.scene.sceneresetter"))
            .Then(_ => System.GC.Collect())
            .Then(_ => this.EndFramePromise())
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} PromiseCompleted", owner.GetName());
                // Going back to the Game state reruns that state's action, which loads the Game
                // scene and picks the menu frame.
                SystemFsm.SendEvent(RESTART_FINISHED);
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Repeats the Restart teardown, then loads Game itself and calls QuickReplay. It sends no
        // event at the end, so the machine stays in Replay until the next global event.
        replayState.AddAction(new FsmDelegateAction(replayState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.loading.ShowPromise())
            .Then(_ => this.UpdateLoadingScreenPlayfabID())
            .Then(_ => RMFrameManager.Instance.HideAll(true))
            .Then(_ => audioManager.SetSystemListener())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("SceneReseter", LoadSceneMode.Single, "loading.scene.sceneresetter"))
            .Then(_ => System.GC.Collect())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("Game", LoadSceneMode.Single, "loading.scene.game"))
            .Then(_ => this.EndFramePromise())
            .Then(_ =>
            {
                audioManager.SetGameListener();
            })
            .Then(_ =>
            {
                EventManager.Instance.TriggerEvent(new CharacterReloadEvent());
            })
            .Then(_ =>
            {
                EventManager.Instance.TriggerEvent(new MapReloadEvent());
            })
            .Then(_ => this.EndFramePromise())
            .Then(_ => GameManager.Instance.QuickReplay())
            .Then(_ => this.loading.HidePromise())
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} Promise Completed", owner.GetName());
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Same as Restart, plus StatManager.Instance.Reset() after the frames are hidden.
        hardResetState.AddAction(new FsmDelegateAction(hardResetState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.loading.ShowPromise())
            .Then(_ => this.UpdateLoadingScreenPlayfabID())
            .Then(_ => RMFrameManager.Instance.HideAll(true))
            .Then(_ => StatManager.Instance.Reset())
            .Then(_ => audioManager.SetSystemListener())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("SceneReseter", LoadSceneMode.Single, "loading.scene.sceneresetter"))
            .Then(_ => System.GC.Collect())
            .Then(_ => this.EndFramePromise())
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} PromiseCompleted", owner.GetName());
                SystemFsm.SendEvent(RESTART_FINISHED);
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Shows the loading screen with an empty ID, then waits loadTimeoutDuration seconds before
        // sending ON_RELOAD_FINISHED.
        waitForReloadState.AddAction(new FsmDelegateAction(waitForReloadState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.loading.SetLog(Localizer.GetText("loading.online")))
            .Then(_ => this.loading.SetPlayFabID(string.Empty))
            .Then(_ => this.loading.ShowPromise())
            .Then(_ => this.WaitPromise(this.loadTimeoutDuration))
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} PromiseCompleted", owner.GetName());
                // The OnReloadFinished listener can send this same event earlier, while the timed
                // wait is still running.
                owner.SendEvent(ON_RELOAD_FINISHED);
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Has no ShowPromise step, because WaitForReload has already put the loading screen up.
        // Otherwise it matches HardReset.
        reloadGameState.AddAction(new FsmDelegateAction(reloadGameState, owner =>
        {
            Promise.AllSequentially(this.EndFramePromise)
            .Then(_ => this.UpdateLoadingScreenPlayfabID())
            .Then(_ => RMFrameManager.Instance.HideAll(true))
            .Then(_ => StatManager.Instance.Reset())
            .Then(_ => audioManager.SetSystemListener())
            .Then(_ => this.EndFramePromise())
            .Then(_ => this.LoadScenePromise("SceneReseter", LoadSceneMode.Single, "loading.scene.sceneresetter"))
            .Then(_ => System.GC.Collect())
            .Then(_ => this.EndFramePromise())
            .Finally(_ =>
            {
                Debug.LogFormat("SystemRoot::{0} PromiseCompleted", owner.GetName());
                SystemFsm.SendEvent(RESTART_FINISHED);
            });
            Debug.LogFormat("SystemRoot::SystemFsm state {0} entered", owner.GetName());
        }));

        // Splash, MainLoad and TransitionLoad form a one-way chain. After that, Game is the hub
        // that the reset-style states return to through RESTART_FINISHED.
        initialState.AddTransition(SPLASH_ENDED, mainLoadState);
        mainLoadState.AddTransition(PLAYFAB_SYNCED, mainLobbyState);
        mainLobbyState.AddTransition(LOAD_FINISHED, gameState);
        gameState.AddTransition(RESTART, restartState);
        gameState.AddTransition(REPLAY, replayState);
        gameState.AddTransition(HARD_RESET, hardResetState);
        gameState.AddTransition(RELOAD_GAME_DATA, waitForReloadState);
        restartState.AddTransition(RESTART_FINISHED, gameState);
        hardResetState.AddTransition(RESTART_FINISHED, gameState);
        waitForReloadState.AddTransition(ON_RELOAD_FINISHED, reloadGameState);
        reloadGameState.AddTransition(RESTART_FINISHED, gameState);

        // Replay takes the same four events as Game. A REPLAY sent while already in Replay
        // re-enters it, which runs its chain again.
        replayState.AddTransition(RESTART, restartState);
        replayState.AddTransition(REPLAY, replayState);
        replayState.AddTransition(HARD_RESET, hardResetState);
        replayState.AddTransition(RELOAD_GAME_DATA, waitForReloadState);

        // Starting the machine enters Splash, whose action begins the whole load sequence.
        SystemFsm.Start(initialState.GetName());
    }

    void Start()
    {
        PrepareFsm();
    }

    void InitializeServiceListeners()
    {
        EventManager.Instance.AddListener<PlayFabSyncFinished>(evt =>
        {
            SystemFsm.SendEvent(PLAYFAB_SYNCED);
        });

        EventManager.Instance.AddListener<ReloadGameScene>(evt =>
        {
            // The flags are checked in order: autoPlay wins over resetGameServices. If both are
            // true, REPLAY is sent; if neither is, RESTART is sent.
            if (evt.autoPlay)
            {
                SystemFsm.SendEvent(REPLAY);
            }
            else if (evt.resetGameServices)
            {
                SystemFsm.SendEvent(HARD_RESET);
            }
            else
            {
                SystemFsm.SendEvent(RESTART);
            }

        });

        EventManager.Instance.AddListener<ReloadGameData>(evt =>
        {
            SystemFsm.SendEvent(RELOAD_GAME_DATA);
        });

        EventManager.Instance.AddListener<OnReloadFinished>(evt =>
        {
            SystemFsm.SendEvent(ON_RELOAD_FINISHED);
        });
    }

    /// <summary>
    /// Resolves on the next frame. The coroutine yields null once before resolving.
    /// </summary>
    Promise EndFramePromise()
    {
        Deferred deferred = new Deferred();
        StartCoroutine(this.EndFrame(deferred));
        return deferred.Promise;
    }

    /// <summary>
    /// Resolves after one frame plus the given seconds. With the 7f default timeout, that is about
    /// seven seconds after the next frame.
    /// </summary>
    Promise WaitPromise(float seconds = 1f)
    {
        Deferred deferred = new Deferred();
        StartCoroutine(this.Wait(deferred, seconds));
        return deferred.Promise;
    }

    /// <summary>
    /// Shows the localized loadID text in the log first, then resolves once Unity finishes the
    /// async load.
    /// </summary>
    Promise LoadScenePromise(string sceneName, LoadSceneMode loadSceneMode, string loadID)
    {
        loading.SetLog(Localizer.GetText(loadID));
        Deferred deferred = new Deferred();
        StartCoroutine(this.LoadSceneAsync(deferred, sceneName, loadSceneMode));
        return deferred.Promise;
    }

    Promise UnloadScenePromise(string sceneName)
    {
        loading.SetLog(string.Format(Localizer.GetText("loading.restart"), sceneName));
        Deferred deferred = new Deferred();
        StartCoroutine(this.UnloadSceneAsync(deferred, sceneName));
        return deferred.Promise;
    }

    /// <summary>
    /// Yielding null resumes after the next frame's Update, not at the end of the current frame.
    /// </summary>
    IEnumerator EndFrame(Deferred deferred)
    {
        yield return null;
        deferred.Resolve();
    }

    /// <summary>
    /// Yielding null first means the timed wait starts on the following frame.
    /// </summary>
    IEnumerator Wait(Deferred deferred, float seconds = 1f)
    {
        yield return null;
        yield return new WaitForSeconds(seconds);
        deferred.Resolve();
    }

    /// <summary>
    /// Yielding the AsyncOperation suspends the coroutine until isDone, then resolves the deferred.
    /// </summary>
    IEnumerator LoadSceneAsync(Deferred deferred, string sceneName, LoadSceneMode loadSceneMode)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
        yield return operation;
        deferred.Resolve();
    }

    IEnumerator UnloadSceneAsync(Deferred deferred, string sceneName)
    {
        AsyncOperation operation = SceneManager.UnloadSceneAsync(sceneName);
        yield return operation;
        deferred.Resolve();
    }

    void SetSceneActive(string sceneName)
    {
        Scene scene = SceneManager.GetSceneByName(sceneName);
        SceneManager.SetActiveScene(scene);
    }

    /// <summary>
    /// Does nothing while no PlayFabManager instance exists, so the loading screen keeps whatever
    /// ID text it had before.
    /// </summary>
    void UpdateLoadingScreenPlayfabID()
    {
        if (PlayFabManager.HasInstance)
        {
            this.loading.SetPlayFabID(string.Format(Localizer.GetText("loading.playfabid"), PlayFabManager.Instance.PlayFabId));
        }
    }

    Promise PlaySplashPromise()
    {
        Deferred deferred = new Deferred();
        StartCoroutine(this.PlaySplashScreen(deferred));
        return deferred.Promise;
    }

    /// <summary>
    /// Picks the intro movie from aspect ratio and asset size. In widescreen, any size other than
    /// X1 gets the SD file. Otherwise X1 gets HD, X2 gets SD, and anything else gets SSD.
    /// </summary>
    IEnumerator PlaySplashScreen(Deferred deferred)
    {
        string filename = string.Empty;
        if (GameDataManager.AspectRatio == GameDataManager.ScreenAspectRatio.Widescreen)
        {
            if (GameDataManager.AssetSizeSuffix == GameDataManager.AssetSize.X1)
            {
                filename = "lanretor_intro-9-16_HD.mp4";
            }
            else
            {
                filename = "lanretor_intro-9-16_SD.mp4";
            }
        }
        else
        {
            if (GameDataManager.AssetSizeSuffix == GameDataManager.AssetSize.X1)
            {
                filename = "lanretor_intro-3-4_HD.mp4";
            }
            else if (GameDataManager.AssetSizeSuffix == GameDataManager.AssetSize.X2)
            {
                filename = "lanretor_intro-3-4_SD.mp4";
            }
            else
            {
                filename = "lanretor_intro-3-4_SSD.mp4";
            }
        }

        // Handheld.PlayFullScreenMovie plays the file full screen with hidden controls on handheld
        // platforms. The deferred resolves one frame after the call returns.
        Handheld.PlayFullScreenMovie(filename, Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
        yield return null;
        deferred.Resolve();
    }
}
