/*
 * Runs the chase on top of GameManager: each call to UpdateChaseState moves a three-phase machine
 * (Hidden, Approaching, Attacking) using the boat's averageSpeed and tuning that ReloadBoat copies
 * from the selected character's skin stats. Phase changes go through ShowChaser, HideChaser and
 * Attack, and the warning reaches listeners as ChaseEvent. ReloadBoat destroys and respawns the
 * boat, so ResetGame and the ContinueSteps coroutine rebuild the boat first and only then reset
 * the chaser and zero the chase counters. EndGame, also reached from the boat's Died event, stops
 * the chaser and clears the warning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Events = Lanretor.Events;
using Util = Lanretor.Util;
using Characters;

public class ChaserGameManager : GameManager {
    /// <summary>
    /// Timers advance by Time.deltaTime on each call, so the durations below are in seconds only
    /// when this runs once per frame.
    /// </summary>
    public override void UpdateChaseState() {
        // While immunity remains nothing else runs, not even the speedPrint update; with
        // initialChaseImmunity 2, no warning can start during the first two seconds of calls.
        if (chaseImmunity > 0) {
            chaseImmunity -= Time.deltaTime;
            return;
        }

        speedPrint = boat.averageSpeed;

        // With SharkEnabled off the phase and every chase timer stay frozen at their current
        // values.
        if (!SharkEnabled)
        {
            return;
        }

        switch (chaseState) {
            // Hidden has two stages sharing timeBelowMinimum: staying under minimumWarningSpeed
            // past the trigger sends Start, then staying under minimumSpeed while warned shows the
            // chaser. The timer is not cleared when the warning starts, so with a trigger of 1 the
            // chaser appears on the next call if speed is already below minimumSpeed.
            case ChaseState.Hidden:
                //There is a minimum speed at which the warning appears
                if (boat.averageSpeed < minimumWarningSpeed && !bIsWarned) {
                    //Running for a certain amount of time
                    timeBelowMinimum += Time.deltaTime;
                    if (timeBelowMinimum > timeBelowMinimumDurationTrigger) {
                        bIsWarned = true;

                        //send the start warning signal
                        Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.Start, warningScale));
                    }
                } else if (boat.averageSpeed < minimumSpeed && bIsWarned) { //go below the speed

                    timeBelowMinimum += Time.deltaTime;
                    if (timeBelowMinimum > timeBelowMinimumDurationTrigger)
                        ShowChaser();
                }
                //Reaching the minimum speed
                else {
                    //Stop the warning
                    if (bIsWarned) {
                        // Reached when warned and at or above minimumSpeed, or unwarned and at or
                        // above minimumWarningSpeed; the End event withdraws the warning for
                        // listeners.
                        bIsWarned = false;
                        Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.End, 0));
                    }

                    // Any recovery restarts the below-minimum count from zero.
                    timeBelowMinimum = 0;
                }
                break;
            // Progress stays in [0,1]: it rises by a speed-tier force per second while the boat is
            // slow and falls by chaseDecrement per second while it is faster than fallBehindSpeed.
            case ChaseState.Approaching:
                //When the boat goes faster than the fall-behind speed, the shark should drop back
                if (boat.averageSpeed > fallBehindSpeed) {
                    chaseProgress -= chaseDecrement * Time.deltaTime;
                    chaseProgress = Mathf.Clamp01(chaseProgress);

                    // Exact zero is reliable because Clamp01 turns any negative result into 0;
                    // only then does the fall-behind countdown run.
                    if (chaseProgress == 0) {
                        timeAtBehind -= Time.deltaTime;
                        if (timeAtBehind <= 0)
                            HideChaser();
                    }

                } else {
                    // Any slow call refills the countdown, so the boat must stay at zero progress
                    // for the whole fallBehindDurationTrigger before the chaser hides.
                    timeAtBehind = fallBehindDurationTrigger;

                    // For example a tier with speedForce 0.5 at 60 calls per second adds about
                    // 0.0083 per call, taking 2 seconds from 0 to 1.
                    float force = SpeedTier.TierForValue(speedTiers, boat.averageSpeed).speedForce;
                    chaseProgress += force * Time.deltaTime;
                    chaseProgress = Mathf.Clamp01(chaseProgress);

                    // Attack needs a living boat, full progress and the chaser's own CanAttack;
                    // otherwise progress stays clamped at 1 and the check repeats each call.
                    if (boat.isAlive && chaseProgress >= 1 && chaser.CanAttack()) {
                        Attack();
                        timeBelowMinimum = 0;
                    }
                }

                // Maps progress 0..1 onto a scale 0.5..1, e.g. progress 0.4 gives 0.7; a Chasing
                // event with it goes out on every call in this phase.
                warningScale = 0.5f + chaseProgress * 0.5f;
                Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.Chasing, warningScale));

                chaser.chaseProgress = chaseProgress;

                break;
            // Waits attackPause seconds, counted from the zero set in Attack, then returns to
            // Hidden.
            case ChaseState.Attacking:
                currentAttackTime += Time.deltaTime;
                if (currentAttackTime >= attackPause)
                    HideChaser();
                break;
        }
    }

    /// <summary>
    /// Progress is not touched here, so it starts from whatever HideChaser, a reset or ReloadBoat
    /// left.
    /// </summary>
    void ShowChaser() {
        chaseState = ChaseState.Approaching;
        chaser.Show();
        chaser.follow = true;
    }

    /// <summary>
    /// Clears progress and sends End, but leaves bIsWarned and timeBelowMinimum as they were.
    /// </summary>
    void HideChaser() {
        chaseState = ChaseState.Hidden;
        chaseProgress = 0;
        chaser.Hide();

        Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.End, 0));
    }

    /// <summary>
    /// Restarts the pause timer that the Attacking phase counts against attackPause, and sends End
    /// to withdraw the warning at the attack.
    /// </summary>
    void Attack() {
        chaser.Attack();
        chaseState = ChaseState.Attacking;
        currentAttackTime = 0;

        Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.End, 0));
    }

    protected override void Update() {
        base.Update();
    }

    [ContextMenu("Continue Game")]
    public override void ContinueGame() {
        base.ContinueGame();

        StartCoroutine(ContinueSteps());
    }

    /// <summary>
    /// Spreads the rebuild over several frames between QuickLoadShow and QuickLoadHide: boat
    /// respawned and placed, particles and map slices reset, chaser reset at chaserStart and
    /// counters zeroed, before the boat starts and audio and the intro fall resume.
    /// </summary>
    private IEnumerator ContinueSteps() {
        Util.SingletonBehaviour<Events.EventManager>.Instance.TriggerEvent(new UniversalEvents.QuickLoadShow());

        cameraSmoother.enabled = false;
        cameraRotater.enabled = false;

        yield return new WaitForSeconds(0.25f);

        //reload what I need to reload because some shit gets destroyed (Specifically stats and powerups).
        if (Util.SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
            CharacterSkinItem item = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetTrialSkinItem();
            ReloadBoat(item);
        } else {
            currentCharacter = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetSelectedCharacterKey();
            ReloadBoat(currentCharacter);
        }

        yield return null;

        // ReloadCharacter repeats the character selection and respawns the boat again, so every
        // later line acts on that newer instance.
        ReloadCharacter();

        boat.transform.position = startPoint.position;
        boat.transform.up = Vector3.up;
        // Each ReloadBoat already subscribes the handler; Boat.Died keeps a handler added twice
        // only once.
        boat.Died += BoatDiedEventHandler;
        boat.Reload();

        //stop and clear all existent particles
        clouds.Stop(true);
        clouds.Clear(true);
        clouds.Play(true);

        chaser.ResetGame();

        yield return null;

        mapSliceManager.QuickResetValues();

        var pos = floorTransform.position;
        pos.y = -0.55f;
        floorTransform.position = pos;

        yield return null;

        boat.OnSkipIntro();

        // The chaser is moved to chaserStart before its second reset.
        chaser.transform.position = chaserStart.position;
        chaser.ResetGame();

        chaseState = ChaseState.Hidden;
        // The chained assignment zeroes all three, overwriting the chaseProgress ReloadBoat took
        // from skin stats.
        timeBelowMinimum = timeAtBehind = chaseProgress = 0;

        // Immunity restarts from the value ReloadBoat copied from the skin stats.
        chaseImmunity = initialChaseImmunity;

        yield return null;
        boat.DidStart();

        yield return null;

        //startup audio again since they're destroyed
        Common.Audio.AudioManager.Instance.ToggleInGame(true);
        Common.Audio.AudioManager.Instance.PlayInGameBGM(0.5f, true, 1f);

        introAnimator.enabled = true;
        introAnimator.SetTrigger("AnimateFall");

        Util.SingletonBehaviour<Events.EventManager>.Instance.TriggerEvent(new UniversalEvents.QuickLoadHide());
    }

    /// <summary>
    /// Same rebuild without frame waits; base.ResetGame runs after the boat and first chaser reset
    /// and before the chaser is moved back to chaserStart.
    /// </summary>
    public override void ResetGame() {
        //reload what I need to reload because some shit gets destroyed (Specifically stats and powerups).
        if (Util.SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
            CharacterSkinItem item = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetTrialSkinItem();
            ReloadBoat(item);
        } else {
            currentCharacter = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetSelectedCharacterKey();
            ReloadBoat(currentCharacter);
        }

        ReloadCharacter();

        boat.transform.position = startPoint.position;
        boat.transform.up = Vector3.up;
        boat.Died += BoatDiedEventHandler;
        boat.Reload();

        //stop and clear all existent particles
        clouds.Stop(true);
        clouds.Clear(true);
        clouds.Play(true);

        chaser.ResetGame();

        base.ResetGame();

        chaser.transform.position = chaserStart.position;
        chaser.ResetGame();

        chaseState = ChaseState.Hidden;
        timeBelowMinimum = timeAtBehind = chaseProgress = 0;

        chaseImmunity = initialChaseImmunity;
    }

    //For smooth asset reload
    [ContextMenu("Reload Character")]
    public void ReloadCharacter() {
        // Trial runs take both character and skin from the trial item; otherwise the selected key
        // is stored in currentCharacter and ReloadBoat resolves the equipped skin.
        if (Util.SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial()) {
            CharacterSkinItem item = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetTrialSkinItem();
            ReloadBoat(item);
        } else {
            currentCharacter = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetSelectedCharacterKey();
            ReloadBoat(currentCharacter);
        }
    }

    protected void ReloadBoat(CharacterSkinItem item) {
        // Both keys are passed, so the equipped-skin lookup in ReloadBoat is skipped.
        ReloadBoat(item.characterKey, item.skinKey);
    }

    protected void ReloadBoat(string key, string skinKey = null) {
        bool shouldAnimateIntro = false;
        // The intro animates only when a previous character exists and the key changed; a first
        // load or same-character reload snaps into place.
        if (currentCharacterData) {
            shouldAnimateIntro = currentCharacterData.key != key;
        }

        if (boat != null) {
            boat.Destroy();
            Destroy(boat.gameObject);
        }

        // Later lines dereference this result, so the key is expected to resolve to character
        // data.
        currentCharacterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(key);
        powerupDefinition = GameDataManager.Instance.PowerupList.DefinitionForPowerup(currentCharacterData.powerup);

        //the player's current skin upon rerun
        if (skinKey == null)
            skinKey = Util.SingletonBehaviour<PlayerDataManager>.Instance.GetEquippedAccessoryForCharacterKey(key);

        CharacterSkin componentSkin = currentCharacterData.IngameSkinForKey(skinKey);
        SkinStats componentStats = currentCharacterData.CharacterStatsForKey(skinKey);

        //deal with chaser after components come in
        if (trickBar != null) {
            trickBar.SetPowerImage(powerupDefinition.sprite);
        }

        // These overwrite the field defaults so chase tuning follows the loaded character and
        // skin; chaseProgress and currentAttackTime are seeded here as well.
        initialChaseImmunity = componentStats.initialChaseImmunity;
        minimumSpeed = componentStats.minimumSpeed;
        minimumWarningSpeed = componentStats.minimumWarningSpeed;
        timeBelowMinimumDurationTrigger = componentStats.timeBelowMinimumDurationTrigger;
        fallBehindSpeed = componentStats.fallBehindSpeed;
        fallBehindDurationTrigger = componentStats.fallBehindDurationTrigger;
        chaseProgress = componentStats.chaseProgress;
        chaseDecrement = componentStats.chaseDecrement;
        attackPause = componentStats.attackPause;
        currentAttackTime = componentStats.currentAttackTime;

        GameObject toSpawn = currentCharacterData.gamePrefab;
        boat = GameObject.Instantiate(toSpawn).GetComponent<DragBoat>();
        boat.SetPowerup(powerupDefinition);
        boat.boatKey = key;
        boat.AssignSkinStats(componentStats);

        // For example FullTurnDegrees 360 with CentimetersForFullTurn 4 gives 90 degrees per
        // centimetre.
        DegreesPerCentimeter = boat.FullTurnDegrees / CentimetersForFullTurn;

        //swap component skin out
        CharacterSkinPlacer skinPlacer = boat.GetComponent<CharacterSkinPlacer>();
        skinPlacer.PlaceCharacterSkin(componentSkin);

        //reposition
        boat.transform.position = startPoint.position;
        boat.transform.up = Vector3.up;
        boat.Died += BoatDiedEventHandler;
        boat.Reload();

        chaser.ResetGame();

        // The animator stays disabled while the TransformSetter places it; ContinueSteps enables
        // it again before triggering AnimateFall.
        introAnimator.enabled = false;
        var tSetter = introAnimator.GetComponent<TransformSetter>();
        tSetter.isLeft = !currentCharacterData.invertIntroStart;

        if (!shouldAnimateIntro) {
            tSetter.SetTransform();
        } else {
            tSetter.SetTransformAnimated(0.2f);
        }

        introAnimator.SetBool("StartLeft", !currentCharacterData.invertIntroStart);
        introAnimator.SetBool("MoveLeft", !currentCharacterData.invertIntroMovement);

        cameraSmoother.SetTarget(boat.transform);
    }

    public override void StartGameAnimation() {
        base.StartGameAnimation();
        chaser.PlayIntro();
    }

    public void OnChaserShow() {
        boat.OnChaserShow();
    }

    protected override void OnMapReload(UniversalEvents.MapReloadEvent reloadEvent) {
        base.OnMapReload(reloadEvent);

        mapSliceManager.LoadDefaultPattern();

        Util.SingletonBehaviour<Tutorial.TutorialManager>.Instance.TryLoadIngameTutorial();
    }

    protected override void OnCharacterReload(UniversalEvents.CharacterReloadEvent reloadEvent) {
        base.OnCharacterReload(reloadEvent);

        ReloadCharacter();
    }

    /// <summary>
    /// Attached to boat.Died in ReloadBoat, ResetGame and ContinueSteps, so a boat death ends the
    /// game.
    /// </summary>
    private void BoatDiedEventHandler(object sender) {
        EndGame();
    }

    public override void EndGame()
    {
        // The chaser stops before the base ending, and End is sent last so listeners drop any
        // warning.
        chaser.EndGame();
        base.EndGame();

        Events.EventManager.Instance.TriggerEvent(new ChaseEvent(ChaseEvent.ChaseState.End, 0));
    }

    //Chaser
    private bool _sharkEnabled = true;
    public bool SharkEnabled {
        get {
            return _sharkEnabled;
        }
        set {
            _sharkEnabled = value;
        }
    }

    // CHASER
    private void Initialize() {
    }

    public Transform chaserStart;
    public Transform continueSpawnPos;

    /// <summary>
    /// Progress lies in [0,1]; attack time and immunity are seconds, timeBelowMinimum counts up and
    /// timeAtBehind counts down.
    /// </summary>
    private float chaseProgress;
    private float currentAttackTime;
    private float chaseImmunity;
    private float timeBelowMinimum;
    private float timeAtBehind;

    public List<SpeedTier> speedTiers;

    /// <summary>
    /// Defaults only; ReloadBoat replaces all of these except warningScale from SkinStats.
    /// </summary>
    private float initialChaseImmunity = 2f;
    private float minimumSpeed = 1f;
    private float minimumWarningSpeed = 1f;
    private float timeBelowMinimumDurationTrigger = 1f;
    private float fallBehindSpeed = 1f;
    private float fallBehindDurationTrigger = 1f;
    private float chaseDecrement = 1f;
    private float attackPause = 2f;
    private float warningScale = 0.5f;

    public ChaseState chaseState;
    /// <summary>
    /// Copy of averageSpeed, refreshed only once immunity has run out.
    /// </summary>
    public float speedPrint;
    public Chaser chaser;
    public ParticleSystem clouds;

    public string defaultPatternKey;

    /// <summary>
    /// Set when the Start warning goes out and cleared only when speed recovers in Hidden.
    /// </summary>
    private bool bIsWarned;
}
