/*
 * Runs one endless boat run from start to results. A string-keyed state machine, built once in
 * PrepareFsm, moves through idle, play, pause, countdown, screenshot, death, death processing and
 * post-game, and Update and FixedUpdate drive it. Public methods and event listeners mostly just
 * send named events into that machine, so the current state decides whether a call has any effect.
 * During play, each update turns the rower's z offset from startPoint into distance, and distance
 * plus stunt points into score. Touch drags steer the boat through a centimetre-based sensitivity,
 * while a tap, an upward swipe or an on-screen button makes the boat jump or do a stunt, depending
 * on the control scheme. At the end of a run the results go into saved player data, in some cases
 * after a continue offer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

using UniRx;

using Bribedex.Mobile;
using Lanretor.Util;
using Lanretor.Events;
using Lanretor.UI;
using Lanretor.Input;
using Rowan.MapGeneration;
using RowanMcpaddles;
using Common.Fsm;
using Common.Audio;

/// <summary>
/// The virtual members are override points for subclasses; several of them are empty at this level.
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{
    /// <summary>
    /// Points added to the stunt score on each AddStuntScore call; it is serialized, so an
    /// inspector value replaces the default of 50.
    /// </summary>
    [SerializeField]
    private int STUNT_SCORE = 50;

    public DragBoat boat;
    public Transform startPoint;        // currently distance point
    public MapSliceManager mapSliceManager;
    protected Characters.CharacterData currentCharacterData = null;
    protected CharacterStuntPowerupDefinition powerupDefinition = null;
    protected string currentSkinKey = null;
    private int _currentCoins;
    public int piggyCoinsBeforeGain;
    public int coinsBeforeGain;
    public int coinsBeforeRun;
    public int coinsToAdd;
    private int _currentPigCoins;
    /// <summary>
    /// Added to the rower's z-distance from startPoint. ContinueGame sets it to the distance
    /// reached so far, and both Idle entry and ResetGame set it back to zero.
    /// </summary>
    private float _currentDistanceOffset;
    private float _currentDistance;
    private int _currentBestScore;
    private int _currentScore;
    /// <summary>
    /// Best score and coins captured at the first death of a run, on ProcessDeath entry. Later
    /// deaths after a continue leave them alone, and a rewarded ad that is not completed rolls the
    /// run back to them.
    /// </summary>
    private int _noDeathScore;
    private int _noDeathCoins;
    /// <summary>
    /// BestDistance from save data, read in ResetGame before this run can raise it.
    /// </summary>
    private float _previousBestScore;
    /// <summary>
    /// Reactive, so observers can follow stunt points and the new-best flag without polling;
    /// ResetGame resets both.
    /// </summary>
    private ReactiveProperty<int> _currentStuntScore = new ReactiveProperty<int>(0);
    private ReactiveProperty<bool> _displayNewBest = new ReactiveProperty<bool>(false);

    private GameUI _inGameUI;
    /// <summary>
    /// Tells whether _inGameUI belongs to a game frame that is currently shown. OnFrameHidden
    /// clears this flag but keeps the reference.
    /// </summary>
    private bool _hasInGameUI;
    private RMFrameManager _frameManager;
    private InputManager _inputManager;
    private TapGestureRecognizer _tapGestureRecognizer;
    private SwipeGestureRecognizer _swipeGestureRecognizer;
    public PostGameFrame postGameFrame;
    public AnimationCurve timeCurve;
    /// <summary>
    /// Unscaled time at which the Death state was entered.
    /// </summary>
    private float deathTime;
    public SmoothCamera2D cameraSmoother;
    public RotateCamera3D cameraRotater;
    public Transform boatPosition;
    public Transform fillPosition;
    public TrickBar trickBar;
    public Transform floorTransform;
    public Animator introAnimator;

    public Vector2 touchScale;

    public float sloMoTime = 1f;

    /// <summary>
    /// Latest value of the stop timer in AnimateDeath: how many seconds the death body has stayed
    /// at or below 0.3 speed.
    /// </summary>
    public float belowZero;
    public ImageSaver saver;
    public Camera screenshotCamera;
    /// <summary>
    /// Order matters here. The state machine must exist before any listener can send it events, and
    /// FindAndAssignSingletonReferences must fill _inputManager before its pixels-per-centimetre
    /// value is read. Drag sensitivity uses the default until the InGame state loads the player's
    /// setting.
    /// </summary>
    protected override void SingleAwake()
    {
        base.SingleAwake();

        PrepareFsm();

        SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.MapReloadEvent>(OnMapReload);
        SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.CharacterReloadEvent>(OnCharacterReload);
        SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.BumpEvent>(OnCharacterBump);
        SingletonBehaviour<EventManager>.Instance.AddListener<GameAddCurrentCoins>(AddCurrentCoins);
        SingletonBehaviour<EventManager>.Instance.AddListener<GameAddPigCoins>(AddPigCoins);
        FindAndAssignSingletonReferences();

        // Touches right of this x steer with the vertical drag as it is; touches left of it steer
        // with the vertical drag flipped (see TouchMoved).
        _halfScreenWidth = Screen.width * 0.5f;
        _screenWidthInCentimeter = Screen.width / _inputManager.PixelsPerCentimeterX;

        SetDefaultDragSensitivity();

        _inputManager.ObserveTouches();
        _inputManager.TouchMovedEvent += TouchMoved;
    }

    /// <summary>
    /// Fetches the frame and input singletons only when not yet set. The frame manager's show and
    /// hide events keep _inGameUI in step with the game frame, and OnDestroy removes both
    /// subscriptions.
    /// </summary>
    private void FindAndAssignSingletonReferences()
    {
        if ( _frameManager == null ) {
            _frameManager = RMFrameManager.Instance;

            _frameManager.ShowedFrame += OnFrameShown;
            _frameManager.HidFrame += OnFrameHidden;
        }

        if ( _inputManager == null ) {
            _inputManager = SingletonBehaviour<InputManager>.Instance;
        }
    }

    /// <summary>
    /// Removes every subscription made in SingleAwake, FindAndAssignSingletonReferences and
    /// SetActionControlScheme, so no handler on this object runs after it is destroyed. If the
    /// event manager is already gone, its unsubscribing is skipped and the rest still runs.
    /// </summary>
    protected virtual void OnDestroy()
    {
        EventManager eventManager = SingletonBehaviour<EventManager>.Instance;
        if (eventManager != null) {
            eventManager.RemoveListener<UniversalEvents.MapReloadEvent>(OnMapReload);
            eventManager.RemoveListener<UniversalEvents.CharacterReloadEvent>(OnCharacterReload);
            eventManager.RemoveListener<UniversalEvents.BumpEvent>(OnCharacterBump);
            eventManager.RemoveListener<GameAddCurrentCoins>(AddCurrentCoins);
            eventManager.RemoveListener<GameAddPigCoins>(AddPigCoins);
        }

        if ( _frameManager != null ) {
            _frameManager.ShowedFrame -= OnFrameShown;
            _frameManager.HidFrame -= OnFrameHidden;
        }

        if ( _tapGestureRecognizer != null ) {
            _inputManager.RemoveGestureRecognizer( _tapGestureRecognizer );
            _tapGestureRecognizer.Recognized -= OnRecognizedTapGestureEvent;
            _tapGestureRecognizer = null;
        }

        if ( _swipeGestureRecognizer != null ) {
            _inputManager.RemoveGestureRecognizer( _swipeGestureRecognizer );
            _swipeGestureRecognizer.Recognized -= OnRecognizedSwipeUpGestureEvent;
            _swipeGestureRecognizer = null;
        }

        if ( _inGameUI != null ) {
            _inGameUI.actionButton.onClick.RemoveListener(OnRecognizedButtonDownEvent);
        }

        if ( _inputManager != null ) {
            _inputManager.StopObservingTouches();
            _inputManager.TouchMovedEvent -= TouchMoved;
        }

        _inputManager = null;
    }

    /// <summary>
    /// Pausing goes straight to Paused. Unpausing goes through Countdown: its exit restores time
    /// scale 1 and the pause button, and DidCountdown then returns to InGame.
    /// </summary>
    public void PauseGame(bool isPaused)
    {
        if (isPaused)
        {
            GameFsm.SendEvent(STATE_PAUSE);
        }
        else
        {
            GameFsm.SendEvent(STATE_COUNTDOWN);
        }
    }

    /// <summary>
    /// Stunt points feed into UpdateScore, so each call raises the score by STUNT_SCORE times the
    /// boat's ScoreScale, before flooring.
    /// </summary>
    public void AddStuntScore()
    {
        _currentStuntScore.Value += STUNT_SCORE;
    }

    public void DidCountdown()
    {
        GameFsm.SendEvent(STATE_GAMESTART);
    }

    /// <summary>
    /// The Exit state only sets the time scale back to 1. This matters when leaving from Paused,
    /// where the time scale is 0. The scene reload event follows.
    /// </summary>
    public virtual void ExitToMainMenu()
    {
        AudioManager.Instance.ToggleInGame(false);
        AudioManager.Instance.PlayTitleBGM(1f);

        GameFsm.SendEvent(STATE_EXIT);

        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene());


    }

    public virtual void EndGame()
    {
        GameFsm.SendEvent(STATE_ONDEATH);
    }

    public void TriggerScreenshotMode()
    {
        GameFsm.SendEvent(STATE_START_SCREENSHOT);
    }

    public void ResumeAfterScreenshot()
    {
        GameFsm.SendEvent(STATE_COUNTDOWN);
    }

    /// <summary>
    /// Amounts of zero or less are ignored. The run-data counters count pickups, so each call adds
    /// one to them whatever the amount, while the stat trigger receives the amount itself.
    /// </summary>
    public void CollectCoin(int amount)
    {
        if (amount > 0) {
            _currentCoins += amount;
            AudioManager.Instance.PlaySFX(AudioId.Coin1);
            GameDataManager.Instance.currentRunData.coinsPickedUp++;
            GameDataManager.Instance.currentRunData.areaCoinsPickedUp++;
            GameDataManager.Instance.currentRunData.sliceCoinsPickedUp++;
            SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.CollectCoin, amount);
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent());
        }
    }

    /// <summary>
    /// Unlike CollectCoin, the event paths add the amount as given, with no sound, no pickup
    /// counting and no sign check.
    /// </summary>
    private void AddCurrentCoins(GameAddCurrentCoins addEvent)
    {
        _currentCoins += addEvent.Coins;
    }

    private void AddPigCoins(GameAddPigCoins addEvent)
    {
        _currentPigCoins += addEvent.Coins;
    }

    /// <summary>
    /// Minor bumps get a short camera shake and a bounce sound; every other bump type gets the long
    /// shake and no sound.
    /// </summary>
    protected virtual void OnCharacterBump(UniversalEvents.BumpEvent evt)
    {
        if ( evt.type == UniversalEvents.BumpType.Minor ) {
            cameraSmoother.MinorBump();
            AudioManager.Instance.PlaySFX(AudioId.Bounce);
        }
        else {
            cameraSmoother.LongBump();
        }
    }

    /// <summary>
    /// Handles the rewarded ad closing while the machine is in ProcessDeath, and both branches lead
    /// to results. A completed ad is also counted and reported. An ad that was not completed first
    /// rolls the score, best score and coins back to the first-death snapshot.
    /// </summary>
    private void WatchAdSuccess(bool completed)
    {
        if (completed)
        {
            GameFsm.SendEvent(STATE_SHOWRESULT);
            SingletonBehaviour<PlayerDataManager>.Instance.AddRewardedAdsViewCount();
            RMAnalyticsHelper.OnRewardedAdShown(0, RewardedAdType.Continue, RewardedAdLocation.RunContinue);
        } else
        {
            _currentBestScore = _noDeathScore;
            _currentScore = _noDeathScore;
            _currentCoins = _noDeathCoins;
            GameFsm.SendEvent(STATE_SHOWRESULT);
        }
    }

    /// <summary>
    /// Shown when the ad manager fails to play an ad; it only tells the player and changes no
    /// state.
    /// </summary>
    private void WatchAdFail() {
        RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("ads.watch.unavailable"), Localizer.GetText("button.ok"), "adfailed", string.Empty);
    }

    private void WatchAdFail(string errorMessage) {
        Debug.LogErrorFormat("Failed running Ad: {0}", errorMessage);
        WatchAdFail();
    }

    public void ShowResultsEvent()
    {
        GameFsm.SendEvent(STATE_SHOWRESULT);
    }


    /// <summary>
    /// Override hooks for the map and character reload events; at this level they do nothing.
    /// </summary>
    protected virtual void OnMapReload(UniversalEvents.MapReloadEvent reloadEvent)
    {

    }

    protected virtual void OnCharacterReload(UniversalEvents.CharacterReloadEvent reloadEvent)
    {

    }

    /// <summary>
    /// Start runs after SingleAwake, so the machine is already in Idle. Idle has no STATE_RESET
    /// transition, so this call mainly resets the counters and the trick bar targets.
    /// </summary>
    protected virtual void Start()
    {
        ResetGame();
    }

    /// <summary>
    /// Update and FixedUpdate both forward to the machine, so state delegates run in each of them.
    /// </summary>
    protected virtual void Update()
    {
        GameFsm.Update();
    }

    void FixedUpdate()
    {
        GameFsm.FixedUpdate();
    }

    /// <summary>
    /// Example: rower at z 250 and startPoint at z 10 with offset 0 gives 240. After a continue at
    /// 240, reaching 30 units past startPoint gives 270.
    /// </summary>
    private void UpdateDistance()
    {
        _currentDistance = (boat.rower.root.position.z - startPoint.position.z) + _currentDistanceOffset;
    }

    /// <summary>
    /// Example: distance 240.6 plus 100 stunt points at ScoreScale 1 floors to 340. The new-best
    /// flag is raised at most once per run, when the score passes a nonzero saved BestDistance, so
    /// nothing shows while the saved best is still 0.
    /// </summary>
    private void UpdateScore()
    {
        _currentScore = Mathf.FloorToInt((_currentDistance + _currentStuntScore.Value) * boat.ScoreScale);
        _currentBestScore = Mathf.Max(_currentBestScore, _currentScore);

        if (_currentScore > SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistance
            && SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistance != 0
            && !_displayNewBest.Value) {
            _displayNewBest.Value = true;
        }
    }

    /// <summary>
    /// Override hook that runs on each InGame update, right after distance is updated; it is empty
    /// here.
    /// </summary>
    public virtual void UpdateChaseState()
    {

    }
    /// <summary>
    /// The physics step scales with time. At 0.5 the fixed step is 0.01 scaled seconds, which is
    /// still 50 steps per real second, the same as at scale 1 with 0.02. At scale 0 the step
    /// becomes 0.
    /// </summary>
    public virtual void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }

    public void TakeScreenshot(Rect screenshotRect, Action<string> takeCallback)
    {
        StartCoroutine(ScreenshotRoutine(screenshotRect, takeCallback));
    }

    /// <summary>
    /// Sends STATE_END_SCREENSHOT at once, which moves Screenshot to PostScreenshot while the saver
    /// is still working. The real-time wait runs even though the time scale is 0 here. Followers
    /// are added only outside a trial, based on this run's best score and coins.
    /// </summary>
    IEnumerator ScreenshotRoutine(Rect screenshotRect, Action<string> takeCallback)
    {
        AudioManager.Instance.PlaySFX(AudioId.CameraShutter);
        GameDataManager.Instance.currentRunData.snapshotsTaken++;
        RMAnalyticsHelper.OnSnapshotTaken(boat.boatKey);
        screenshotCamera.gameObject.SetActive(true);
        GameFsm.SendEvent(STATE_END_SCREENSHOT);
        string boatKey = boat.boatKey.Length == 0 ? "selfie" : boat.boatKey;

        // The file name is the boat key (or "selfie" when the key is empty), an underscore, and
        // the local time as month-day-year_hour-minute-second.
        saver.TakeScreenshot(boatKey + "_" + DateTime.Now.ToString("MM-dd-yy_HH-mm-ss"), screenshotRect, takeCallback);
        yield return new WaitForSecondsRealtime(0.1f);

        if (!SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
            SingletonBehaviour<RivrDataManager>.Instance.AddFollowersForKey(boat.boatKey, _currentBestScore, CurrentCoins);
        }
    }
    /// <summary>
    /// Each frame closes a SmoothStep share of the remaining gap. With damp 0.25 that share is
    /// 0.15625, so going from 1 toward 0 gives 0.844, 0.712, 0.601 and so on, reaching the 0.01
    /// cutoff after about 27 frames and then snapping to the target. It yields null, so it keeps
    /// stepping even at time scale 0.
    /// </summary>
    IEnumerator TimeSlow(float startSpeed, float targetSpeed, float damp = 0.25f)
    {
        float speed = startSpeed;
        while (Mathf.Abs(speed - targetSpeed) > 0.01f)
        {
            speed = Mathf.SmoothStep(speed, targetSpeed, damp);
            SetTimeScale(speed);
            yield return null;
        }
        speed = targetSpeed;
        SetTimeScale(speed);
    }
    /// <summary>
    /// Timeline in real seconds: 0.1, then slow motion at 0.2; 0.6 more, then a tap may skip; 0.6
    /// more, then normal speed. It then waits until the death body's speed has stayed at or below
    /// 0.3 for more than 1 scaled second in a row, restarting the count on any faster frame. After
    /// 1 more real second it sends STATE_PROCESS_DEATH.
    /// </summary>
    IEnumerator AnimateDeath()
    {
        EnablePauseButton(false);
        yield return new WaitForSecondsRealtime(0.1f);
        SetTimeScale(0.2f);
        yield return new WaitForSecondsRealtime(0.6f);
        _stateSkipable = true;
        yield return new WaitForSecondsRealtime(0.6f);
        SetTimeScale(1f);
        bool hasStopped = false;
        float belowZeroTime = 0f;
        while (!hasStopped)
        {
            if (boat.deathBody.velocity.magnitude <= 0.3f)
            {
                belowZeroTime += Time.deltaTime;
                if (belowZeroTime > 1f)
                {
                    hasStopped = true;
                    break;
                }

            } else
            {
                belowZeroTime = 0f;
            }

            belowZero = belowZeroTime;
            yield return null;
        }      
        yield return new WaitForSecondsRealtime(1f);
        GameFsm.SendEvent(STATE_PROCESS_DEATH);
    }
    /// <summary>
    /// Looks up the GameUI in the scene on every call instead of using the cached _inGameUI.
    /// </summary>
    void EnablePauseButton(bool isEnabled)
    {
        FindObjectOfType<GameUI>().pauseButton.interactable = isEnabled;
    }
    /// <summary>
    /// The continue is counted when it is offered, not when it is accepted. Accepting calls
    /// ContinueGame; failing or declining sends the results event.
    /// </summary>
    protected virtual void DoContinueAdOffer() {
        GameDataManager.Instance.currentRunData.continuesUsed += 1;
        WatchAdContinueFrame adContinueFrame = RMFrameManager.Instance.ShowWatchAdContinue();
        adContinueFrame.OnSuccess += ContinueGame;
        adContinueFrame.OnFail += DidFailPostgame;
    }
    protected virtual void DidFailPostgame() {
        GameFsm.SendEvent(STATE_SHOWRESULT);
    }
    /// <summary>
    /// coinsBeforeRun is read before AddCoins, so it holds the balance before this run's payout.
    /// Pig coins grow by one per 100 points of best score, using integer division (1250 gives 12),
    /// on top of any pig coins added by events. Everything is saved once, and then the post-game
    /// frame is shown and cached.
    /// </summary>
    protected virtual void DoPostGame()
    {
        coinsBeforeRun = (int)SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.Coins;
        SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.ScoreTallied, _currentScore);
        int coinCollected = CurrentCoins;
        if (SingletonBehaviour<PlayerDataManager>.Instance.IsCoinMultiplierBought())
        {
            // When the coin multiplier is owned, only the saved amount is doubled. CurrentCoins,
            // the value passed to SetTopCoins and to coinsToAdd (CoinFrame doubles it), stays
            // undoubled.
            coinCollected *= 2;
        }
        coinsToAdd = CurrentCoins;
        SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(coinCollected);
        RMAnalyticsHelper.OnRunEnded(coinCollected, GameDataManager.Instance.currentRunData);
        SingletonBehaviour<PlayerDataManager>.Instance.SetTopCoins(CurrentCoins);
        SingletonBehaviour<PlayerDataManager>.Instance.SetTopDistance(_currentBestScore);
        SingletonBehaviour<PlayerDataManager>.Instance.SetLastPlayDateForKey(boat.boatKey, DateTime.Now);
        SingletonBehaviour<PlayerDataManager>.Instance.SetNoDeathTopCoin(_noDeathCoins);
        SingletonBehaviour<PlayerDataManager>.Instance.SetNoDeathTopDistance(_noDeathScore);
        SingletonBehaviour<PlayerDataManager>.Instance.DidFinishGame();
        _currentPigCoins += (_currentBestScore / 100);
        SingletonBehaviour<PlayerDataManager>.Instance.AddPigCoins(_currentPigCoins);

        SingletonBehaviour<PlayerDataManager>.Instance.Save();

        RMFrameManager.Instance.ShowPostGameFrame();
        postGameFrame = RMFrameManager.Instance.CurrentFrame as PostGameFrame;  
    }
    /// <summary>
    /// Zeroes the coin animation values, except piggyCoinsBeforeGain, which is left as it is.
    /// </summary>
    public void ResetCoinAnimationValues()
    {
        coinsBeforeRun = 0;
        coinsToAdd = 0;
        coinsBeforeGain = 0;
    }
    /// <summary>
    /// WaitForSeconds counts scaled time, so this wait stalls while the time scale is 0, unlike the
    /// real-time waits elsewhere.
    /// </summary>
    IEnumerator WaitRoutine(Action action, float duration)
    {
        yield return new WaitForSeconds(duration);
        action.Invoke();
    }
    /// <summary>
    /// The Ultrawide float is 1 only for the 39x18 ratio and 0 for every other ratio. It is set
    /// before the animator is enabled and triggered.
    /// </summary>
    public void PlayIntro()
    {
        AudioManager.Instance.ToggleInGame(true);
        AudioManager.Instance.PlayInGameBGM(2f, true, 1f);
        AspectRatio ratio = Device.RatioForSize(Screen.width, Screen.height);
        float ultrawide = ratio == AspectRatio._39x18 ? 1f : 0f;
        introAnimator.SetFloat("Ultrawide", ultrawide);
        introAnimator.enabled = true;
        introAnimator.SetTrigger("Animate");


        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.HideLogo());
    }

    /// <summary>
    /// Same as PlayIntro, except that it fires the quick trigger and tells the boat the intro is
    /// skipped.
    /// </summary>
    public void QuickReplay()
    {
        AudioManager.Instance.ToggleInGame(true);
        AudioManager.Instance.PlayInGameBGM(2f, true, 1f);
        AspectRatio ratio = Device.RatioForSize(Screen.width, Screen.height);
        float ultrawide = ratio == AspectRatio._39x18 ? 1f : 0f;
        introAnimator.SetFloat("Ultrawide", ultrawide);
        introAnimator.enabled = true;
        introAnimator.SetTrigger("AnimateQuick");
        boat.OnSkipIntro();

        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.HideLogo());
    }

    public virtual void StartGameAnimation()
    {

    }
    /// <summary>
    /// Keeps the distance already reached. With 300 reached, the offset becomes 300, and later
    /// distance is 300 plus the rower's new offset from startPoint. The flag makes ProcessDeath
    /// show a rewarded ad on its next entry.
    /// </summary>
    public virtual void ContinueGame()
    {
        _adContinue = true;
        _currentDistanceOffset = _currentDistance;
    }
    /// <summary>
    /// Clears the run counters and sends STATE_RESET, which takes PostGame to Idle and ProcessDeath
    /// back to InGame. The no-death snapshot is not cleared here; Idle clears _hasDied, so the next
    /// first death overwrites the snapshot.
    /// </summary>
    public virtual void ResetGame()
    {
        _currentCoins = 0;
        _currentPigCoins = 0;
        _currentBestScore = 0;
        _currentScore = 0;
        _currentDistanceOffset = 0;
        _currentStuntScore.Value = 0;
        _displayNewBest.Value = false;
        _previousBestScore = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistance;
        trickBar.GetComponent<PositionCopierXYZ>().targetTransform = fillPosition;
        trickBar.GetComponent<LookAt>().lookTarget = Camera.main.transform;
        GameDataManager.Instance.didWatchAdsOnPostGame = false;
        GameFsm.SendEvent(STATE_RESET);
    }
    /// <summary>
    /// Resumes play after a respawn: from ProcessDeath, STATE_RESET leads to InGame without passing
    /// through Idle.
    /// </summary>
    public virtual void DidFinishRespawn()
    {
        introAnimator.enabled = false;
        cameraSmoother.enabled = true;
        cameraSmoother.ResetSmoother();
        boat.DidStart();
        GameFsm.SendEvent(STATE_RESET);
    }
    /// <summary>
    /// From Idle this starts the run, which triggers Idle's run-start delegate.
    /// </summary>
    public virtual void DidFinishIntro()
    {
        GameFsm.SendEvent(STATE_GAMESTART);
    }
    public virtual void PlayContinueAd()
    {
        
    }
    
    // constants

    const string STATE_RESET = "StateReset";
    /// <summary>
    /// Event names sent into GameFsm. The same name can lead to different states depending on the
    /// current state, as with STATE_RESET and STATE_ONDEATH.
    /// </summary>
    const string STATE_GAMESTART = "StateStart";
    const string STATE_PAUSE = "StatePause";
    const string STATE_COUNTDOWN = "StateCountDown";
    const string STATE_START_SCREENSHOT = "StateStartScreenshot";
    const string STATE_END_SCREENSHOT = "StateEndScreenshot";
    const string STATE_ONDEATH = "StateOnDeath";
    const string STATE_PROCESS_DEATH = "StateProcessDeath";
    const string STATE_SHOWRESULT = "StateShowResult";
    const string STATE_EXIT = "StateExit";
    const string STATE_SKIP = "StateSkip";
    const string STATE_SCREENSHOT_DEATH_SKIP = "StateScreenshotDeath";

    // fsm
    private bool _ingame;
    private bool _screenshot_controls;
    private bool _post_screenshot;
    /// <summary>
    /// True only while Death is the current state; it lets taps reach ProcessSkipState.
    /// </summary>
    private bool _skip;
    private bool _adContinue;
    /// <summary>
    /// Set on InGame entry while the initial tutorial is active; such runs go straight to results
    /// on death.
    /// </summary>
    private bool _firstPlay;
    private bool _hasDied;
    /// <summary>
    /// Set by AnimateDeath about 0.7 real seconds after death and cleared on leaving Death.
    /// </summary>
    private bool _stateSkipable;
    public bool _isPaused;
    private Fsm GameFsm;
    public string currentCharacter = "default";
    public string currentStoreCharacter = "default";

    /// <summary>
    /// Other code can set this, which makes TouchMoved turn drags into camera rotation.
    /// </summary>
    public bool ScreenshotControl {
        get { return _screenshot_controls; }
        set { _screenshot_controls = value; }
    }

    public int CurrentCoins {
        get { return _currentCoins; }
    }

    public float CurrentDistance {
        get { return _currentDistance; }
    }

    public int CurrentBestScore {
        get { return _currentBestScore; }
    }

    public int CurrentScore {
        get { return _currentScore; }
    }

    public ReactiveProperty<int> CurrentStuntScore {
        get { return _currentStuntScore; }
    }

    public ReactiveProperty<bool> DisplayNewBest {
        get { return _displayNewBest; }
    }

    public GameUI InGameUI {
        get { return _inGameUI; }
    }

    public float PreviousBestScore {
        get { return _previousBestScore; }
    }

    public bool InGame {
        get  { return _ingame; }
    }

    public bool PostScreenshot {
        get { return _post_screenshot; }
    }

    public bool IsPaused {
        get { return _isPaused; }
    }

    /// <summary>
    /// Each state gets one delegate action. Judging by how the states use them, the first delegate
    /// sets the state up, the second runs on each update and the third undoes the setup on leaving.
    /// Some entry delegates send the next event themselves (ProcessDeath, ScreenshotDeath), so a
    /// state can be passed through within the same call. The machine starts only after every
    /// transition has been added.
    /// </summary>
    private void PrepareFsm()
    {
        GameFsm = new Fsm("GameManager");

        // initialize states
        FsmState idleState = GameFsm.AddState("Idle");
        FsmState ingameState = GameFsm.AddState("InGame");
        FsmState pausedState = GameFsm.AddState("Paused");
        FsmState countdownState = GameFsm.AddState("Countdown");
        FsmState screenShotState = GameFsm.AddState("Screenshot");
        FsmState postScreenShotState = GameFsm.AddState("PostScreenshot");
        FsmState deathState = GameFsm.AddState("Death");
        FsmState processDeath = GameFsm.AddState("ProcessDeath");
        FsmState postGameState = GameFsm.AddState("PostGame");
        FsmState exitState = GameFsm.AddState("Exit");
        FsmState screenShotDeath = GameFsm.AddState("ScreenshotDeath");

        /**
        * Idle
        * */
        idleState.AddAction(new FsmDelegateAction(idleState,
            owner =>
            {
                // Clears every flag a previous run could have left set, including the continue and
                // death flags, and turns off both camera scripts.
                _ingame = false;
                _screenshot_controls = false;
                _post_screenshot = false;
                _skip = false;
                _adContinue = false;
                _firstPlay = false;
                _hasDied = false;
                cameraSmoother.enabled = false;
                cameraRotater.enabled = false;
                mapSliceManager.LoadDefaultPattern();
                // The idle state is entered through Start and after a finished run; a new run
                // starts from distance 0.
                _currentDistanceOffset = _currentDistance = 0f;
                Vector3 position = floorTransform.position;
                position.y = -0.55f;
                floorTransform.position = position;
                return;
            },
            owner =>
            {
                // Keeps the map slices loaded around the boat while idle.
                mapSliceManager.UpdateSlices(boat.transform.position.z);
                return;
            },
            owner =>
            {
                // Starts a run: resets run data, reports area 0, slice 0 and run start, and starts
                // the boat and quest tracking before the game-start event goes out.
                introAnimator.enabled = false;
                cameraSmoother.enabled = true;
                cameraSmoother.ResetSmoother();
                GameDataManager.Instance.currentRunData.Reset();
                RMAnalyticsHelper.OnAreaEntered(0);
                RMAnalyticsHelper.OnSliceEntered(0);
                boat.DidStart();
                SingletonBehaviour<DailyQuestNotificationHandler>.Instance.StartDailyQuestTracking();
                GameDataManager.Instance.currentRunData.startTime = RMAnalyticsHelper.SessionTime();
                RMAnalyticsHelper.OnRunStarted();
                if (GameDataManager.Instance.IsInitialTutorialActive) {
                    RMAnalyticsHelper.OnTutorialStarted(SingletonBehaviour<Tutorial.TutorialManager>.Instance.ingameTutorial.tutorialKey);
                }
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.GameDidStartEvent());
                return;
            },
            null));

        /*
         * EXIT
         * */
        exitState.AddAction(new FsmDelegateAction( exitState,
            owner =>
            {
                SetTimeScale(1f);
            } ));



        /**
        * InGame
        * */
        ingameState.AddAction(new FsmDelegateAction(
            ingameState,
            owner =>
            {
                // Drag sensitivity and degrees per centimetre are reloaded on every InGame entry,
                // so a changed setting takes effect after a pause. Example: FullTurnDegrees 360
                // with 6 cm per full turn gives 60 degrees per centimetre.
                _ingame = true;
                SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.GameStart, 1);
                _firstPlay = GameDataManager.Instance.IsInitialTutorialActive;
                RMFrameManager.Instance.ShowGameFrame();
                SetDragSensitivity(SingletonBehaviour<PlayerDataManager>.Instance.GetDragSensitivity());
                DegreesPerCentimeter = boat.FullTurnDegrees / CentimetersForFullTurn;
                SetActionControlScheme(SingletonBehaviour<PlayerDataManager>.Instance.GetActionControlScheme());
                return;
            },
            owner =>
            {
                // Order matters: distance first, then chase state, then slices, then score, which
                // reads the new distance.
                UpdateDistance();
                UpdateChaseState();
                mapSliceManager.UpdateSlices(boat.transform.position.z);
                UpdateScore();
                return;
            },
            owner =>
            {
                _ingame = false;
                SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.GameEnd, 1);
                return;
            },
            owner =>
            {
                return;
            }));
        /**
         * Paused
         * */
        pausedState.AddAction(new FsmDelegateAction(
            pausedState,
            owner =>
            {
                // Time scale 0 freezes physics and scaled waits. The pause button stays disabled
                // until Countdown exits.
                AudioManager.Instance.PlayPausedBGM();
                SetTimeScale(0f);
                EnablePauseButton(false);
                _isPaused = true;
                return;
            },
            owner =>
            {
                return;
            },
            owner =>
            {
                _isPaused = false;
                return;
            }));

        /**
         * Countdown
         * */
        countdownState.AddAction(new FsmDelegateAction( 
            countdownState,
            owner =>
            {
                // Countdown keeps _isPaused true while the UI counts down, and whatever time scale
                // was set before it stays in place until its exit.
                _isPaused = true;
                RMFrameManager.Instance.CurrentFrame.GetComponent<GameUI>().StartCountdown();
                return;
            },
            owner =>
            {
                return;
            },
            owner =>
            {
                SetTimeScale(1f);
                EnablePauseButton(true);
                boat.canTrick = true;
                _isPaused = false;
                AudioManager.Instance.PlayInGameBGM(0.5f, false, 1f);
                return;
            }));

        /**
         * Screenshot 
         * */
        screenShotState.AddAction(new FsmDelegateAction(
            screenShotState,
            owner =>
            {
                // Time eases down to 0 over several frames through TimeSlow instead of stopping at
                // once. The smoother hands over to the rotater, so drags orbit the camera.
                _screenshot_controls = true;
                AudioManager.Instance.PlaySFX(AudioId.RustyClick);
                AudioManager.Instance.ToggleInGame(false);
                AudioManager.Instance.PlayPausedBGM();
                StartCoroutine(TimeSlow(Time.timeScale, 0f, 0.25f));
                cameraSmoother.enabled = false;
                cameraRotater.enabled = true;
                cameraRotater.StartAction();
                RMFrameManager.Instance.ShowScreenshot();
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new Tutorial.TutorialConditionEvent("screenshot_did_show"));
                return;
            },
            owner =>
            {
                return;
            },
            owner =>
            {
                _screenshot_controls = false;
                return;
            }));
        /**
         * Post screenshot
         * */
        postScreenShotState.AddAction(new FsmDelegateAction(
            postScreenShotState,
            owner =>
            {
                // PostScreenshot waits for a countdown, game start or death. Its exit restores the
                // play camera and music but leaves the pause button and tricks off until Countdown
                // exits.
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new Tutorial.TutorialConditionEvent("did_take_screenshot"));
                _post_screenshot = true;
                return;
            },
            owner =>
            {
                return;
            },
            owner =>
            {
                _post_screenshot = false;
                AudioManager.Instance.ToggleInGame(true);
                AudioManager.Instance.PlayInGameBGM(3f, false, 1f);
                cameraRotater.enabled = false;
                cameraRotater.StopAction();
                cameraSmoother.enabled = true;
                cameraSmoother.AnimateToCurrentLook();
                screenshotCamera.gameObject.SetActive(false);
                RMFrameManager.Instance.ShowGameFrame();
                EnablePauseButton(false);
                boat.canTrick = false;
                return;
            }));
        /**
         * Death
         * */
        deathState.AddAction(new FsmDelegateAction(
            deathState,
            owner =>
            {
                // Skipping is allowed only after AnimateDeath sets _stateSkipable.
                // StopAllCoroutines ends any TimeSlow still running from a screenshot, so it
                // cannot overwrite the death slow motion.
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new Tutorial.TutorialConditionEvent("character_did_die"));
                _stateSkipable = false;
                _skip = true;

                // Replaces the screenshot or pause frame with the game frame.
                if (RMFrameManager.Instance.CurrentFrame.Identifier == "SCREENSHOTFRAME" ||
                    RMFrameManager.Instance.CurrentFrame.Identifier == "PAUSEFRAME")
                {
                    RMFrameManager.Instance.ShowGameFrame();
                }
                StopAllCoroutines();
                StartCoroutine(AnimateDeath());
                SingletonBehaviour<EventManager>.Instance.TriggerEvent(new GameUI.FlashEvent());
                AudioManager.Instance.ToggleInGame(false);
                AudioManager.Instance.PlayDeadBGM(2f);

                SpeedLevel speedLevel = SpeedLevel.Low;
                // Tier 0 maps to low and 1 to medium; any other value, including a negative one,
                // maps to high.
                switch (boat.currentSpeedTier)
                {
                    case 0:
                        speedLevel = SpeedLevel.Low;
                        break;
                    case 1:
                        speedLevel = SpeedLevel.Medium;
                        break;
                    default:
                        speedLevel = SpeedLevel.High;
                        break;
                }
                RMAnalyticsHelper.OnAreaFailed(GameDataManager.Instance.currentRunData, speedLevel);
                RMAnalyticsHelper.OnSliceFailed(GameDataManager.Instance.currentRunData, speedLevel);
                if (GameDataManager.Instance.IsInitialTutorialActive) {
                    GameDataManager.Instance.currentRunData.UpdateTutorialValues();
                }
                // Set directly, so fixedDeltaTime keeps its old value until AnimateDeath calls
                // SetTimeScale 0.1 real seconds later.
                Time.timeScale = 0.5f;
                cameraSmoother.RemoveAllLooks();
                cameraSmoother.TransformLookAt(boat.rower.root.transform, 0.075f, cameraSmoother.defaultLook.targetOffset, 0.05f, -1);
                cameraSmoother.SetTarget(boat.rower.root.transform);
                deathTime = Time.unscaledTime;
                AudioManager.Instance.PlayLongSFX(AudioId.DeathStinger, false);
                
                
                return;
            },
            owner =>
            {
                // Slices keep following the boat while the death plays out.
                mapSliceManager.UpdateSlices(boat.transform.position.z);
                return;
            },
            owner =>
            {
                _skip = false;
                _stateSkipable = false;
                return;
            },
            owner =>
            {
                return;
            }));

        /**
         * Process Death
         * */
        processDeath.AddAction(new FsmDelegateAction(
            processDeath,
            owner =>
            {
                // The ad handlers are attached only for this state and removed on exit, so ad
                // results arriving outside ProcessDeath do not reach them.
                SingletonBehaviour<Lanretor.Ads.DeltaDNAAdManager>.Instance.ClosedRewardedVideoAd += WatchAdSuccess;
                SingletonBehaviour<Lanretor.Ads.DeltaDNAAdManager>.Instance.FailedToShowRewardedVideoAd += WatchAdFail;

                // The snapshot is taken only at the first death of a run.
                if (!_hasDied) {
                    _hasDied = true;
                    _noDeathScore = _currentBestScore;
                    _noDeathCoins = CurrentCoins;
                }

                // Checks run in order. A pending continue shows the ad. Tutorial and trial runs go
                // to results. Otherwise a continue is offered when the score is at least 500 and
                // at least half the saved no-death best (a best of 1500 needs 750), or when two or
                // more areas were completed. Anything else goes to results.
                if (_adContinue)
                {
                    SingletonBehaviour<Lanretor.Ads.DeltaDNAAdManager>.Instance.ShowRewardedVideoAd();
                    _adContinue = false;

                } else if (_firstPlay)
                {
                    GameFsm.SendEvent(STATE_SHOWRESULT);
                } else if (SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
                    GameFsm.SendEvent(STATE_SHOWRESULT);
                } else if (CurrentScore >= SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistanceNoDeath * 0.5f && CurrentScore >= 500) {
                    Debug.LogFormat("Highscore is beat or 50% close with {0}, Best: {1}", CurrentScore, SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistance);
                    DoContinueAdOffer();
                } else if (GameDataManager.Instance.currentRunData.areasCompleted >= 2) {
                    Debug.LogFormat("Prompting Ad Continue with {0} areas completed", GameDataManager.Instance.currentRunData.areasCompleted);
                    DoContinueAdOffer();
                } else {
                    GameFsm.SendEvent(STATE_SHOWRESULT);
                }
                Debug.LogFormat("GameManager::GameFsm state {0} entered", owner.GetName());
                return;
            },
            owner =>
            {
                return;
            },
            owner =>
            {
                SingletonBehaviour<Lanretor.Ads.DeltaDNAAdManager>.Instance.ClosedRewardedVideoAd -= WatchAdSuccess;
                SingletonBehaviour<Lanretor.Ads.DeltaDNAAdManager>.Instance.FailedToShowRewardedVideoAd -= WatchAdFail;
            }));

        /**
          * Post Game
          * */
        postGameState.AddAction(new FsmDelegateAction(postGameState,
            owner =>
            {
                // Pushes daily quest progress before the run is tallied.
                SingletonBehaviour<DailyQuestNotificationHandler>.Instance.PushDailyQuestProgress();
                DoPostGame();
                return;
            }));

        // Restores the play camera the same way the PostScreenshot exit does, then moves straight
        // on to Death, since a death during Screenshot is routed through this state.
        screenShotDeath.AddAction(new FsmDelegateAction(
            screenShotDeath,
            owner => {
                cameraRotater.enabled = false;
                cameraRotater.StopAction();
                cameraSmoother.enabled = true;
                cameraSmoother.AnimateToCurrentLook();

                screenshotCamera.gameObject.SetActive(false);
                GameFsm.SendEvent(STATE_SCREENSHOT_DEATH_SKIP);

                return;
            }));



        // initialize transitions
        idleState.AddTransition(STATE_GAMESTART, ingameState);

        // Death is entered directly from InGame, Paused and PostScreenshot, and from Screenshot
        // through ScreenshotDeath. Countdown has no death transition.
        ingameState.AddTransition(STATE_PAUSE, pausedState);
        ingameState.AddTransition(STATE_START_SCREENSHOT, screenShotState);
        ingameState.AddTransition(STATE_ONDEATH, deathState);

        pausedState.AddTransition(STATE_ONDEATH, deathState);
        pausedState.AddTransition(STATE_COUNTDOWN, countdownState);
        pausedState.AddTransition(STATE_EXIT, exitState);

        countdownState.AddTransition(STATE_GAMESTART, ingameState);

        screenShotState.AddTransition(STATE_END_SCREENSHOT, postScreenShotState);
        screenShotState.AddTransition(STATE_ONDEATH, screenShotDeath);
        screenShotDeath.AddTransition(STATE_SCREENSHOT_DEATH_SKIP, deathState);

        postScreenShotState.AddTransition(STATE_GAMESTART, ingameState);
        postScreenShotState.AddTransition(STATE_ONDEATH, deathState);
        postScreenShotState.AddTransition(STATE_COUNTDOWN, countdownState);

        // Both the end of AnimateDeath and a skip tap lead to ProcessDeath.
        deathState.AddTransition(STATE_PROCESS_DEATH, processDeath);
        deathState.AddTransition(STATE_SKIP, processDeath);

        processDeath.AddTransition(STATE_SHOWRESULT, postGameState);
        // STATE_RESET here resumes InGame without passing through Idle, so the run's flags and
        // distance carry on.
        processDeath.AddTransition(STATE_RESET, ingameState);

        postGameState.AddTransition(STATE_RESET, idleState);
        postGameState.AddTransition(STATE_EXIT, exitState);
        
        GameFsm.Start("Idle");
    }

    /// <summary>
    /// The tap handler calls this while _skip is set; taps do nothing until AnimateDeath marks the
    /// state skipable.
    /// </summary>
    private void ProcessSkipState()
    {
        if (_stateSkipable)
        {
            GameFsm.SendEvent(STATE_SKIP);
        }
    }



    #region GESTURES/INPUT

    private float _halfScreenWidth;
    private float _screenWidthInCentimeter;
    /// <summary>
    /// Drag distance in centimetres for one boat.FullTurnDegrees of turn; a smaller value means
    /// more sensitive steering.
    /// </summary>
    private float _centimetersForFullTurn;
    /// <summary>
    /// Set on each InGame entry from the boat's full-turn degrees and the distance above.
    /// </summary>
    private float _degreesPerCentimeter;

    protected float CentimetersForFullTurn
    {
        get { return _centimetersForFullTurn; }
    }

    protected float DegreesPerCentimeter
    {
        set { _degreesPerCentimeter = value; }
    }

    private ActionControlScheme _actionControlScheme;
    public ActionControlScheme ActionControlScheme
    {
        get { return _actionControlScheme; }
    }

    /// <summary>
    /// Returns true from the cached flag when it is set. Otherwise it reads GameUI off the current
    /// frame and caches the result, returning false when there is no frame manager or no current
    /// frame.
    /// </summary>
    private bool FetchInGameUI()
    {
        if ( _hasInGameUI ) {
            return true;
        } else {
            if ( _frameManager != null ) {
                Frame currentFrame = _frameManager.CurrentFrame;
                if ( currentFrame != null ) {
                    _inGameUI = currentFrame.GetComponent<GameUI>();
                    _hasInGameUI = _inGameUI != null;
                    return _hasInGameUI;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only frames tagged GameUI update the cache, so showing or hiding other frames leaves it
    /// unchanged.
    /// </summary>
    private void OnFrameShown( Frame frame )
    {
        if ( frame.CompareTag("GameUI") ) {
            _inGameUI = frame.GetComponent<GameUI>();
            _hasInGameUI = _inGameUI != null;
        }
    }

    private void OnFrameHidden( Frame frame )
    {
        if ( frame.CompareTag("GameUI") ) {
            _hasInGameUI = false;
        }
    }

    /// <summary>
    /// Maps a 0 to 1 setting onto full-turn distance. 0 gives MAX_FULL_TURN_CENTIMETERS and 1 gives
    /// MAX minus MIN_TO_MAX. Values outside the range are clamped, so 1.5 acts as 1. A higher
    /// setting means less drag is needed per turn.
    /// </summary>
    private void SetDragSensitivity( float sensitivity )
    {
        float unitSensitivity = Mathf.Clamp01( sensitivity );

        float modifiedSensitivity = unitSensitivity * GameDataManager.MIN_TO_MAX_FULL_TURN_CENTIMETERS;
        _centimetersForFullTurn = GameDataManager.MAX_FULL_TURN_CENTIMETERS - modifiedSensitivity;
    }

    private void SetDefaultDragSensitivity()
    {
        _centimetersForFullTurn = GameDataManager.DEFAULT_FULL_TURN_CENTIMETERS;
    }

    /// <summary>
    /// Inverse of SetDragSensitivity: (MAX minus the current distance) divided by MIN_TO_MAX gives
    /// back the 0 to 1 setting.
    /// </summary>
    private float GetDragSensitivity()
    {
        float modifiedSensitivity = GameDataManager.MAX_FULL_TURN_CENTIMETERS - _centimetersForFullTurn;
        return modifiedSensitivity / GameDataManager.MIN_TO_MAX_FULL_TURN_CENTIMETERS;
    }

    /// <summary>
    /// Drags steer the boat only during play and rotate the camera only under screenshot controls;
    /// both can apply to the same touch.
    /// </summary>
    private void TouchMoved( TouchPlus touch )
    {
        if ( _ingame ) {
            float deltaX = touch.deltaPosition.x;
            float deltaY = 0f;

            if ( touch.position.x > _halfScreenWidth ) {
                deltaY = touch.deltaPosition.y;
            } else {
                deltaY = -touch.deltaPosition.y;
            }

            float rotationFromX = GetDegreesFromXDistance( deltaX );
            float rotationFromY = GetDegreesFromYDistance( deltaY );

            float absoluteX = Mathf.Abs( rotationFromX );
            float absoluteY = Mathf.Abs( rotationFromY );

            // Under the swipe-up scheme, only drags that are more horizontal than vertical steer,
            // and only by their horizontal part.
            if ( _actionControlScheme == ActionControlScheme.SwipeUp ) {
                if ( absoluteX > absoluteY ) {
                    boat.TurnBy( -rotationFromX );
                }
            } else {
                // With opposite signs, the larger axis wins so the two do not cancel; with the
                // same sign, they add. Example: x 3 and y -2 degrees turns by -3, while x 3 and y
                // 2 turns by -5. A zero on either axis falls through to the sum branch.
                if ( rotationFromX > 0 && rotationFromY < 0 ||
                    rotationFromX < 0 && rotationFromY > 0 ) {
                    if ( absoluteX > absoluteY ) {
                        boat.TurnBy( -rotationFromX );
                    } else {
                        boat.TurnBy( -rotationFromY );
                    }
                } else {
                    boat.TurnBy( -(rotationFromX + rotationFromY) );
                }
            }

        }

        if ( _screenshot_controls ) {
            // Camera rotation takes drag as a fraction of screen size: 540 pixels on a 1080-wide
            // screen gives 0.5.
            cameraRotater.Move(new Vector2(touch.deltaPosition.x / Screen.width, touch.deltaPosition.y / Screen.height));
        }
    }

    /// <summary>
    /// Converts pixels to centimetres using screen density, then multiplies by degrees per
    /// centimetre: 100 pixels at 40 pixels per centimetre is 2.5 cm, or 150 degrees at 60 degrees
    /// per centimetre.
    /// </summary>
    private float GetDegreesFromXDistance( float xPixelDistance )
    {
        float centimetersTraveled = xPixelDistance / _inputManager.PixelsPerCentimeterX;
        return centimetersTraveled * _degreesPerCentimeter;
    }

    private float GetDegreesFromYDistance( float yPixelDistance )
    {
        float centimetersTraveled = yPixelDistance / _inputManager.PixelsPerCentimeterY;
        return centimetersTraveled * _degreesPerCentimeter;
    }

    /// <summary>
    /// The tap recognizer is registered under every scheme, because taps also skip the death
    /// animation. Tap and Button drop the swipe recognizer, and SwipeUp creates it only once. The
    /// button listener is removed before being added, so repeated calls keep a single listener.
    /// These UI changes apply only while the game UI is cached.
    /// </summary>
    private void SetActionControlScheme( ActionControlScheme actionControlScheme )
    {
        _actionControlScheme = actionControlScheme;

        if ( _tapGestureRecognizer == null ) {
            _tapGestureRecognizer = new TapGestureRecognizer();
            _tapGestureRecognizer.Recognized += OnRecognizedTapGestureEvent;
        }

        if ( !_inputManager.HasGestureRecognizer( _tapGestureRecognizer ) ) {
            _inputManager.AddGestureRecognizer( _tapGestureRecognizer );
        }

        switch ( _actionControlScheme ) {
            case ActionControlScheme.Tap:
                if ( _swipeGestureRecognizer != null ) {
                    if ( _inputManager.HasGestureRecognizer( _swipeGestureRecognizer ) ) {
                        _inputManager.RemoveGestureRecognizer( _swipeGestureRecognizer );
                    }
                    _swipeGestureRecognizer.Recognized -= OnRecognizedSwipeUpGestureEvent;
                    _swipeGestureRecognizer = null;
                }
                if ( _hasInGameUI ) {
                    _inGameUI.ShowActionButton( false );
                    _inGameUI.actionButton.onClick.RemoveListener(OnRecognizedButtonDownEvent);
                }
                break;
            case ActionControlScheme.SwipeUp:
                if ( _swipeGestureRecognizer == null ) {
                    _swipeGestureRecognizer = new SwipeGestureRecognizer();
                    _swipeGestureRecognizer.Directions = SwipeDirection.Up;
                    _swipeGestureRecognizer.MinSwipeDistance = 1.5f;
                    _swipeGestureRecognizer.Recognized += OnRecognizedSwipeUpGestureEvent;
                }
                if ( !_inputManager.HasGestureRecognizer( _swipeGestureRecognizer ) ) {
                    _inputManager.AddGestureRecognizer( _swipeGestureRecognizer );
                }
                if ( _hasInGameUI ) {
                    _inGameUI.ShowActionButton( false );
                    _inGameUI.actionButton.onClick.RemoveListener(OnRecognizedButtonDownEvent);
                }
                break;
            case ActionControlScheme.Button:
                if ( _swipeGestureRecognizer != null ) {
                    if ( _inputManager.HasGestureRecognizer( _swipeGestureRecognizer ) ) {
                        _inputManager.RemoveGestureRecognizer( _swipeGestureRecognizer );
                    }
                    _swipeGestureRecognizer.Recognized -= OnRecognizedSwipeUpGestureEvent;
                    _swipeGestureRecognizer = null;
                }
                if ( _hasInGameUI ) {
                    _inGameUI.ShowActionButton( true );
                    _inGameUI.actionButton.onClick.RemoveListener(OnRecognizedButtonDownEvent);
                    _inGameUI.actionButton.onClick.AddListener(OnRecognizedButtonDownEvent);
                }
                break;
        }
    }

    private void SetDefaultActionControlScheme()
    {
        SetActionControlScheme( ActionControlScheme.Tap );
    }

    /// <summary>
    /// A tap triggers the action only under the Tap scheme during play, while skip handling runs
    /// under every scheme.
    /// </summary>
    private void OnRecognizedTapGestureEvent( GestureRecognizer recognizer )
    {
        if ( _ingame ) {
            if ( _actionControlScheme == ActionControlScheme.Tap ) {
                TriggerAction();
            }
        }
        if (_skip)
        {
            ProcessSkipState();
        }
    }

    private void OnRecognizedSwipeUpGestureEvent( GestureRecognizer recognizer )
    {
        if ( _ingame && _actionControlScheme == ActionControlScheme.SwipeUp ) {
            TriggerAction();
        }
    }

    private void OnRecognizedButtonDownEvent()
    {
        if ( _ingame && _actionControlScheme == ActionControlScheme.Button ) {
            TriggerAction();
        }
    }

    public void TriggerAction()
    {
        // If the boat successfully jumped, we shouldn't call performStunt, and
        // that is the value of the boolean.  If we can't jump, it'll perform a
        // stunt instead.
        if (!boat.Jump())
        {
            boat.PerformStunt();
        }
    }

    #endregion GESTURES
}
