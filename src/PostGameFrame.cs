/*
 * Drives the results screen shown after a run: it counts the score up on screen, decides which
 * reward and replay buttons appear, and routes the home and restart actions, sometimes through an
 * interstitial ad. Start builds the count-up state machine, fires its first event, lays out the
 * buttons and subscribes to the ad manager's callbacks, which OnDestroy removes again; Update then
 * ticks the machine every frame. The restart and home handlers call PrepareInterstitialAds to set
 * shouldShowInterstitial. When an ad is shown, the shouldRestart flag carries the chosen
 * destination until ClosedInterstitial or a failure callback completes the navigation. A
 * one-second repeating invoke keeps the Rivr countdown text current until collection opens.
 */
using System;
using System.Collections;
using Common.Fsm;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.UI;
using Lanretor.Util;
using Lanretor.Events;
using Lanretor.Ads;
using Common.Audio;
using RowanMcpaddles;
using Lanretor;
using Tutorial;

public class PostGameFrame : ScalingFrame
{
	public Text distanceText;
	public Button getCoinsButton;
	public Button rivrEarningsButton;
	public Button gachaButton;

	[SerializeField] Animator newBest;
	[SerializeField] ParticleSystem confetti;
	[SerializeField] ParticleSystem countUpSpark;

	/// <summary>
	/// Count-up speed in points per second; each frame adds floor(scorePerSecond * deltaTime), so
	/// at 200 and a 60 fps frame of about 0.0167 s the step is floor(3.33) = 3 points.
	/// </summary>
	[SerializeField] float scorePerSecond = 200;

	[SerializeField] GameObject endTrialPanel;
	[SerializeField] GameObject endTrialFade;

	[SerializeField] GameObject postGamePanel;

	[SerializeField] GameObject homeButton;
	[SerializeField] GameObject shareButton;

	[SerializeField] ButtonAnimator watchAdButton;
	[SerializeField] CoinRewardBurst coinRewardBurst;

	[SerializeField] CalvoniaButtonImage _trialButton;
	[SerializeField] CalvoniaButtonImage _watchAdButton;
	/// <summary>
	/// Set through SetAdsButton or reset to None by EnableWatchAds; None lets DidPressGetFreeCoins
	/// open the ad frame and gives the button the active outline colour.
	/// </summary>
	private AdWatchStatus _adWatchStatus;

	[SerializeField] CalvoniaButtonImage _rivrButton;
	[SerializeField] CalvoniaButtonImage _replayButton;

	[SerializeField] CalvoniaButtonSpritesOutline _inactiveSprite;
	[SerializeField] CalvoniaButtonSpritesOutline _activeSprite;

	[SerializeField] MessageBubble _watchAdBubble;
	[SerializeField] MessageBubble _rivrBubble;

	[SerializeField] GameObject _loadingBG;
	[SerializeField] LoadingSpinner _spinner;
	[SerializeField] ScoreTaker _scoreTaker;
	[SerializeField] Image _testImage;

	Fsm Fsm;			// Finite State Machine in charge of counting up

	public enum AdWatchStatus
	{
		None,
		Error,
		Success
	}

	/// <summary>
	/// Event names the state machine's transitions are keyed on; Start sends one of the first two,
	/// and the counting states send RESET when they finish or are skipped.
	/// </summary>
	const string START_COUNTUP = "StartCountUp";
	const string START_COUNTNEWBEST = "StartCountNewBest";
	const string RESET = "Reset";

	/// <summary>
	/// targetScore is loaded when Idle is exited and is also the text the share screenshot uses;
	/// currentCountUpScore is the value being shown while counting.
	/// </summary>
	int targetScore;
	int currentCountUpScore;

	/// <summary>
	/// shouldShowInterstitial is recomputed by every PrepareInterstitialAds call; shouldRestart
	/// records, while an ad is on screen, whether ClosedInterstitial should restart a run or go
	/// home.
	/// </summary>
	bool shouldShowInterstitial;
	bool shouldRestart;

	/// <summary>
	/// Builds three states: Idle, and two counting states that differ only in their enter and exit
	/// effects. Leaving Idle does the shared setup, so whichever START event is sent, counting
	/// begins from zero towards the current best score, and both counting states return to Idle on
	/// RESET.
	/// </summary>
	void PrepareFsm ()
	{
		// Create new Fsm with 'name'
		Fsm = new Common.Fsm.Fsm ("PostGameFSM");

		Common.Fsm.FsmState Idle = Fsm.AddState ("Idle");
		Common.Fsm.FsmState CountUp = Fsm.AddState ("CountUp");
		Common.Fsm.FsmState CountNewBest = Fsm.AddState ("CountNewBest");

		//These are the actions on Enter, OnUpdate and OnExit for this state
		Idle.AddAction (new FsmDelegateAction (Idle,
			owner => {
				countUpSpark.gameObject.SetActive (false);
			},
			owner => {},
			owner => {
				// Runs as Idle is left, that is right before either counting state is entered, so
				// the counter and target are reset for both.
				countUpSpark.gameObject.SetActive (true);
				newBest.gameObject.SetActive (false);
				countUpSpark.Play ();
				currentCountUpScore = 0;
				targetScore = GameManager.Instance.CurrentBestScore;
				// Looping tick sound; each counting state's exit stops it.
				AudioManager.Instance.PlayLongSFX (AudioId.CountupTick, true);
			}, null));

		CountUp.AddAction (new FsmDelegateAction (CountUp,
			owner => {
				confetti.gameObject.SetActive (false);
			},
			owner => {
				// Frame-based step; a frame where scorePerSecond * deltaTime is below 1 adds
				// nothing, since the product is floored.
				currentCountUpScore += Mathf.FloorToInt (scorePerSecond * Time.deltaTime);

				// Reaching or passing the target ends counting; the exit action then writes the
				// exact target, so an overshoot is never displayed.
				if (currentCountUpScore >= targetScore) {
					owner.SendEvent (RESET);
				} else {
					distanceText.text = currentCountUpScore.ToString ("n0");
				}

				// Holding the primary mouse button or a touch skips the animation straight to the
				// final value.
				if (Input.GetMouseButton (0)) {
					owner.SendEvent (RESET);
				}
			},
			owner => {
				// Exit runs whether counting finished or was skipped, so the final text, stopping
				// the tick and the tutorial event all happen on either path.
				distanceText.text = targetScore.ToString ("n0");
				AudioManager.Instance.StopLongSFX ();

				if( SingletonBehaviour<TutorialManager>.Instance.hasTutorial )
				{
					EventManager.Instance.TriggerEvent(new TutorialConditionEvent("did_show_postgame"));
				}
			}, null));

		CountNewBest.AddAction (new FsmDelegateAction (CountNewBest,
			owner => {
				// New-best variant: confetti, a sound and the high-score music start as counting
				// begins, and the badge appears on exit.
				confetti.gameObject.SetActive (true);
				confetti.Play ();
				AudioManager.Instance.PlaySFX (AudioId.ConfettiExplosion);
				AudioManager.Instance.PlayHighScoreBGM ();
			},
			owner => {
				currentCountUpScore += Mathf.FloorToInt (scorePerSecond * Time.deltaTime);

				if (currentCountUpScore >= targetScore) {
					owner.SendEvent (RESET);
				} else {
					distanceText.text = currentCountUpScore.ToString ("n0");
				}

				if (Input.GetMouseButton (0)) {
					owner.SendEvent (RESET);
				}
			},
			owner => {
				distanceText.text = targetScore.ToString ("n0");
				newBest.gameObject.SetActive (true);
				newBest.SetTrigger ("Play");
				AudioManager.Instance.StopLongSFX ();
				// The tick loop is replaced by a one-shot cheer.
				AudioManager.Instance.PlayLongSFX (AudioId.Cheer, false);

				if( SingletonBehaviour<TutorialManager>.Instance.hasTutorial )
				{
					EventManager.Instance.TriggerEvent(new TutorialConditionEvent("did_show_postgame"));
				}
			}, null));

		Idle.AddTransition (START_COUNTUP, CountUp);
		Idle.AddTransition (START_COUNTNEWBEST, CountNewBest);
		CountUp.AddTransition (RESET, Idle);
		CountNewBest.AddTransition (RESET, Idle);

		// Starting in Idle makes the first START event from Start trigger Idle's exit setup.
		Fsm.Start ("Idle");
	}

	/// <summary>
	/// Only stores the status and label; the outline colour follows on the next UpdateCoinsText
	/// call.
	/// </summary>
	public void SetAdsButton(AdWatchStatus status, string text)
	{
		_adWatchStatus = status;
		_watchAdButton.SetText (text);
	}

	public void UpdateCoinsText()
	{
		_watchAdButton.SetOutlineColor(_adWatchStatus == AdWatchStatus.None ? _activeSprite.OutlineColor : _inactiveSprite.OutlineColor);
	}

	// Use this for initialization
	void Start ()
	{
		// Must run first, since the SendEvent calls below and every Update use Fsm.
		PrepareFsm ();

		distanceText.text = GameManager.Instance.CurrentBestScore.ToString ("n0");

		// When the best score the game manager reports equals the saved best distance, the
		// confetti count is played; otherwise the plain one.
		if ( GameManager.Instance.CurrentBestScore == SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerStats.BestDistance )
		{
			Fsm.SendEvent (START_COUNTNEWBEST);
		} 
		else 
		{
			Fsm.SendEvent (START_COUNTUP);
		}

		GameUI ui = FindObjectOfType<GameUI> ();
		if (ui != null) {
			ui.SetCoins (SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.Coins, false);
		}
		endTrialPanel.SetActive (false);
		endTrialFade.SetActive (false);

		CheckButtonValidityAndScale ();

		SingletonBehaviour<DeltaDNAAdManager>.Instance.ShowedInterstitialAd += ShowedInterstitial;
		SingletonBehaviour<DeltaDNAAdManager>.Instance.ClosedInterstitialAd += ClosedInterstitial;
		SingletonBehaviour<DeltaDNAAdManager>.Instance.FailedToCreateInterstitialAd += FailedInterstitial;
		SingletonBehaviour<DeltaDNAAdManager>.Instance.FailedToShowInterstitialAd += FailedInterstitial;

		// Runs played while the tutorial is active are not added to the total game count, which
		// DidPressRestart compares against the Rivr tutorial threshold.
		if( !SingletonBehaviour<TutorialManager>.Instance.hasTutorial)
		{
			SingletonBehaviour<PlayerDataManager>.Instance.AddTotalPlayedGameCount();
		}
	}

	/// <summary>
	/// Removes the four handlers Start added; the null check covers the singleton instance
	/// returning null at this point.
	/// </summary>
	void OnDestroy() {
		DeltaDNAAdManager adManager = SingletonBehaviour<DeltaDNAAdManager>.Instance;

		if (adManager != null) {
			adManager.ShowedInterstitialAd -= ShowedInterstitial;
			adManager.ClosedInterstitialAd -= ClosedInterstitial;
			adManager.FailedToCreateInterstitialAd -= FailedInterstitial;
			adManager.FailedToShowInterstitialAd -= FailedInterstitial;
		}
	}

	void CheckSharingValidity()
	{
		shareButton.SetActive(!SingletonBehaviour<TutorialManager>.Instance.hasTutorial);
	}

	/// <summary>
	/// Shows the Rivr button only when coins are waiting, the collection time is at most 59 * 60 =
	/// 3540 seconds away and the tutorial is finished; with 4000 seconds left it stays hidden.
	/// Separately, any positive time left switches it to the inactive outline and starts the
	/// per-second countdown text.
	/// </summary>
	bool CheckRivrValidity()
	{
		const int RIVR_TIMER_MINUTES_TILL_BUTTON_SHOWS = 59;

		bool isValid = SingletonBehaviour<RivrDataManager>.Instance.GetCoinsToCollect () > 0 && 
		              (int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect () <= RIVR_TIMER_MINUTES_TILL_BUTTON_SHOWS * 60 &&  
		               SingletonBehaviour<TutorialManager>.Instance.IsTutorialFinished ();

		rivrEarningsButton.gameObject.SetActive (isValid);

		if ((int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect () > 0) {
			_rivrButton.SetSpriteOutline (_inactiveSprite);
			_rivrButton.SetText (Localizer.GetFormattedText("post.rivrcountdown", ((int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect()).ToString()));
			InvokeRepeating ("UpdateRivrText", 0.0f, 1.0f);
		}
		return isValid;
	}

	/// <summary>
	/// Formats the remaining seconds as HH:MM:SS, or MM:SS under an hour: 3725 gives 01:02:05 and
	/// 125 gives 02:05. Once nothing remains it stops its own repeating invoke and makes the button
	/// collectable.
	/// </summary>
	void UpdateRivrText()
	{
		string time = string.Empty;
		float timeRemainingValue = (float)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect ();

		string hours = Mathf.Floor (timeRemainingValue / 3600).ToString ("00");
		string minutes = Mathf.Floor ((timeRemainingValue % 3600) / 60).ToString ("00");
		string seconds = Mathf.Floor ((timeRemainingValue % 3600) % 60).ToString ("00");

		if (int.Parse (hours) > 0) {
			time = hours + ":" + minutes + ":" + seconds;
		} else {
			time = minutes + ":" + seconds;
		}

		_rivrButton.SetText (Localizer.GetFormattedText("post.rivrcountdown", time));

		if ((int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect () <= 0) {
			CancelInvoke ("UpdateRivrText");

			rivrEarningsButton.interactable = true;
			_rivrButton.SetSpriteOutline (_activeSprite);
			_rivrButton.SetText (Localizer.GetText("post.collectrivr"));
		}
	}

	/// <summary>
	/// The free-coins button needs daily ad views left, a finished tutorial and at least 10 run
	/// coins.
	/// </summary>
	bool CheckPostGameAdValidity()
	{
		bool isValid = 
			SingletonBehaviour<PlayerDataManager>.Instance.GetDailyPostGameAdViews () > 0 &&
			SingletonBehaviour<TutorialManager>.Instance.IsTutorialFinished () && 
			GameManager.Instance.CurrentCoins >= 10; // hide this button when they have less than 10

		getCoinsButton.gameObject.SetActive (isValid);

		return isValid;
	}

	/// <summary>
	/// The gacha button needs enough saved coins for one pull and the tutorial's full-result flag.
	/// </summary>
	bool CheckGachaValidity()
	{
		bool isValid = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.Coins >= Balance.GACHAPON_COST &&
			SingletonBehaviour<TutorialManager>.Instance.ShowFullResult;

		gachaButton.gameObject.SetActive (isValid);

		return isValid;
	}

	/// <summary>
	/// Returns false only when both replay and trial buttons are hidden, which happens without the
	/// full-result flag or while a bundle offer is shown. With trial games left, the trial button
	/// replaces replay and shows the remaining count.
	/// </summary>
	bool CheckReplayValidity()
	{
		if(!SingletonBehaviour<TutorialManager>.Instance.ShowFullResult)
		{
			_replayButton.gameObject.SetActive (false);
			_trialButton.gameObject.SetActive (false);
			return false;
		}

		if ( SingletonBehaviour<PlayerDataManager>.Instance.ShowBundleOffer() ) 
		{
			_replayButton.gameObject.SetActive (false);
			_trialButton.gameObject.SetActive (false);
			return false;
		}

		if(SingletonBehaviour<PlayerDataManager>.Instance.TrialGamesRemaining () > 0)
		{
			_replayButton.gameObject.SetActive (false);
			_trialButton.gameObject.SetActive (true);
			_trialButton.SetText (Localizer.GetFormattedText ("post.trial.remaining", SingletonBehaviour<PlayerDataManager>.Instance.TrialGamesRemaining ().ToString ()));
			return true;
		} 
		else 
		{
			_replayButton.gameObject.SetActive (true);
			_trialButton.gameObject.SetActive (false);
			return true;
		}
	}

	/// <summary>
	/// Counts the rows hidden by the four checks, with sharing not counted, and shortens the panel
	/// by that many button heights, using the Rivr button's height for every row; two hidden rows
	/// of 120 units make it 240 shorter. The subtraction is from the panel's current height, so
	/// each call shrinks it again by the current hidden count.
	/// </summary>
	void CheckButtonValidityAndScale()
	{
		int buttonsEmpty = 0;

		// Check button validity
		CheckSharingValidity ();

		if (!CheckRivrValidity ()) {
			buttonsEmpty++;
		}

		if (!CheckPostGameAdValidity ()) {
			buttonsEmpty++;
		}

		if (!CheckGachaValidity ()) {
			buttonsEmpty++;
		}

		if (!CheckReplayValidity ()) {
			buttonsEmpty++;
		}
			
		float buttonHeight = rivrEarningsButton.GetComponent<RectTransform> ().sizeDelta.y;
		float scaleToCrop = buttonsEmpty * buttonHeight;
		RectTransform rectTransform = postGamePanel.GetComponent<RectTransform> ();
		float width = rectTransform.sizeDelta.x;
		float height = rectTransform.sizeDelta.y;

		rectTransform.sizeDelta = new Vector2 (width, height - scaleToCrop);
	}

    // Update is called once per frame
    protected override void Update ()
    {
        base.Update();

        // Drives the state machine's per-frame actions, which is where the counting happens.
        Fsm.Update ();
	}

	/// <summary>
	/// Decides whether an interstitial comes before navigation. It needs a finished tutorial,
	/// interstitialAdCounter above 50, more than 7 whole days since the last data reset and no
	/// in-app purchases; then only every fourth counter value qualifies, such as 54 and 58 but not
	/// 55. If ads were already watched on this screen, the counter is decremented instead of
	/// showing one; the counter is not increased here.
	/// </summary>
	public void PrepareInterstitialAds()
	{
		shouldShowInterstitial = false;

		if( !SingletonBehaviour<TutorialManager>.Instance.IsTutorialFinished())
		{
			return;
		}

        RMPlayerInfo playerInfo = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo;

        DateTime lastDataReset = playerInfo.LastDataResetDate;

        DateTime now = DateTime.Now;
        TimeSpan span = now - lastDataReset;

        int counter = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.LocalSettings.interstitialAdCounter;

        if (counter > 50 && span.Days > 7 && playerInfo.InAppsBought <= 0) {
            if ((counter - 50) % 4 == 0) {
				if (!GameDataManager.Instance.didWatchAdsOnPostGame) {
					shouldShowInterstitial = true;
				}
				else
				{
					SingletonBehaviour<PlayerDataManager>.Instance.SaveData.LocalSettings.interstitialAdCounter--;
				}
            }
        }
	}

	public void DidPressRestart()
	{
		// Once enough games are played and the Rivr tutorial is due, restarting is turned into
		// going home, which may itself show an interstitial.
		bool shouldShowRivrTutorial = SingletonBehaviour<PlayerDataManager>.Instance.GetTotalGamesPlayedCount() >= Balance.TUTORIAL_RIVR_GAMES_UNTIL && SingletonBehaviour<TutorialManager>.Instance.ShouldShowRivrTutorial();

		if (shouldShowRivrTutorial)
		{
			GameDataManager.Instance.UpdateShouldShowRivrTutorial(true);
			DidPressHome();
		}
		else
		{
			PrepareInterstitialAds();

			if (shouldShowInterstitial)
			{
				// Remembered for ClosedInterstitial, which performs the restart after the ad.
				shouldRestart = true;

				// The loading screen covers the wait; the shown, closed and failure callbacks hide
				// it.
				RMFrameManager.Instance.ShowLoadingScreen();

				DeltaDNAAdManager.Instance.ShowInterstitialAd();

				RMAnalyticsHelper.OnInterstitialAdShown (InterstitialAdLocation.Home); // Postgame is home trigger AD
			}
			else
			{
				// Reload the gamescene
				EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene { autoPlay = true });

				// Take us back to the Game Frame
				DidPressBack();
			}
		}
	}

	public void DidPressHome()
	{
		PrepareInterstitialAds ();

		if( shouldShowInterstitial )
		{
			// After the ad, ClosedInterstitial takes the home path below.
			shouldRestart = false;

			RMFrameManager.Instance.ShowLoadingScreen();

			DeltaDNAAdManager.Instance.ShowInterstitialAd();

			RMAnalyticsHelper.OnInterstitialAdShown (InterstitialAdLocation.Home); // The postgame is the "home" trigger location for Ads
		}
		else
		{
			// During a trial, home opens the end-trial prompt in place of the results panel rather
			// than leaving; DidPressKeepPlaying and DidPressEndTrial handle its two choices.
			if( SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial() )
			{
				AudioManager.Instance.PlaySFX(AudioId.MenuOpen);
				endTrialPanel.SetActive(true);
				endTrialFade.SetActive(true);
				postGamePanel.SetActive(false);
			}
			else
			{
				AudioManager.Instance.PlayTitleBGM(1f);

				//Reload Scene for new index
				EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene { autoPlay = false });

				DidPressBack();
			}
		}
	}

	// ADS Callbacks
	void ClosedInterstitial()
	{
		// Completes the navigation chosen before the ad, repeating the non-ad branches of
		// DidPressRestart and DidPressHome.
		RMFrameManager.Instance.HideLoadingScreen();
		shouldShowInterstitial = false;

		if( shouldRestart )
		{
			// Reload the gamescene
			EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene { autoPlay = true });

			// Take us back to the Game Frame
			DidPressBack();
		}
		else
		{
			if( SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial() )
			{
				AudioManager.Instance.PlaySFX(AudioId.MenuOpen);
				endTrialPanel.SetActive(true);
				endTrialFade.SetActive(true);
				postGamePanel.SetActive(false);
			}
			else
			{
				AudioManager.Instance.PlayTitleBGM(1f);

				//Reload Scene for new index
				EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene { autoPlay = false });

				DidPressBack();
			}
		}
	}

	void ShowedInterstitial()
	{
		//Remove loading screen Fro Interstitial
		RMFrameManager.Instance.HideLoadingScreen();
	}

	void FailedInterstitial()
	{
		//Remove loading screen Fro Interstitial
		RMFrameManager.Instance.HideLoadingScreen();
	}

	/// <summary>
	/// Hides the loading screen and then continues as if the ad had closed, so a failed ad still
	/// moves the player on.
	/// </summary>
	void FailedInterstitial(string error )
	{
		//Remove loading screen Fro Interstitial
		RMFrameManager.Instance.HideLoadingScreen();
		ClosedInterstitial ();
	}

	public void DidPressShare()
	{
		// The loading background stays up until the screenshot callback runs; the spinner is
		// optional.
		_loadingBG.SetActive (true);
        if (_spinner != null) {
            _spinner.StartLoading ();
        }
		// targetScore was set when counting started, so the screenshot shows the final score even
		// if counting is still running.
		_scoreTaker.TakeScreenshot (targetScore.ToString("n0"), DidFinishLoadingShare);
	}

	private void DidFinishLoadingShare(string filename) 
	{
		if (_spinner != null) {
			_spinner.StopLoading ();
		}
		_loadingBG.SetActive (false);

		// The screenshot is looked up as a PNG in persistent data; sharing and the analytics call
		// happen only when a name came back and that file exists.
		string filepath = Application.persistentDataPath + '/' + filename + ".png";
		if (filename != null && System.IO.File.Exists (filepath)) {
			string title = Localizer.GetText("sharing.postgame.title");
			string message = Localizer.GetText("sharing.postgame.text");
			NativeShare.Share (message, filepath, title, "image/png");
			RMAnalyticsHelper.OnSocialMediaShared (new SocialMediaSharedData ());
		}
	}

	public void DidPressLeaderboards()
	{
	}

	public void DidPressSettings()
	{
	}

	public void DidPressGachapon()
	{
		GameDataManager.Instance.gachaAccessLocation = GachaponPurchaseLocation.RunResults;

		RMFrameManager.Instance.MinimizeCurrent(true);
		RMFrameManager.Instance.ShowGachaponFrame ();
	}

	public void DidPressRivrEarnings()
	{
		// Collectable once the remaining time is zero or less; otherwise a bubble tells the player
		// to come back.
		if ((int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect () <= 0) {
			RMFrameManager.Instance.ShowConfirmPostGameRivrCollect ();
		} else {
			_rivrBubble.SetText (Localizer.GetText("message.comeback.claim"));
			_rivrBubble.Show ();
		}
	}

	public void ConfirmedCollectRivrEarnings()
	{
		// Only runs when the truncated remaining time is exactly zero. The coin amount is read
		// first, so the burst, analytics and AddCoins all use the value from before the Rivr data
		// manager's update calls; the analytics value is truncated to an int.
		if ((int)SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect () == 0) {

			double coinsReceived = SingletonBehaviour<RivrDataManager>.Instance.GetCoinsToCollect ();

			RMAnalyticsHelper.OnRivrIncomeCollected ((int) coinsReceived, RivrIncomeCollectLocation.RunResults);

			SingletonBehaviour<RivrDataManager>.Instance.UpdateCollectInterval ();
			SingletonBehaviour<RivrDataManager>.Instance.UpdateCoinsCollected ();

			// Spawn Coin bursts
			SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst( rivrEarningsButton.transform.position, coinsReceived, -20.0f);

			// Before adding coins!
			GameManager.Instance.coinsBeforeGain = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();

			SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(coinsReceived, 0.85f);

			// Schedules a local notification after the remaining time read at this point, once the
			// Rivr data has been updated above.
			Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(System.TimeSpan.FromSeconds(SingletonBehaviour<RivrDataManager>.Instance.TimeRemainingToCollect()), "Rivr Earnings Ready!", "You have coins ready for collecting on Rivr!", Color.black, Assets.SimpleAndroidNotifications.NotificationIcon.Rowan);

			_rivrButton.SetSpriteOutline (_inactiveSprite);
			// Restarts the per-second countdown, which makes the button collectable again when
			// time runs out.
			InvokeRepeating ("UpdateRivrText", 0.0f, 1.0f);
		}
	}

	/// <summary>
	/// Plays the hide animation, waits 0.25 s for it, then reruns the layout so the panel shrinks.
	/// </summary>
	IEnumerator hideCollectRivrButton() {
		GetComponent<Animator> ().SetTrigger("HideRivr");

		yield return new WaitForSeconds(0.25f);

		CheckButtonValidityAndScale ();

		yield return null;
	}

	/// <summary>
	/// Works like hideCollectRivrButton, with an extra 0.5 s delay before the animation starts.
	/// </summary>
	IEnumerator hideVideoButton() {
		yield return new WaitForSeconds (0.5f);

		GetComponent<Animator> ().SetTrigger("HideVideo");

		yield return new WaitForSeconds(0.25f);

		CheckButtonValidityAndScale ();

		yield return null;
	}

	public void DidPressGetFreeCoins()
	{
		// None opens the watch-ad frame; Error and Success only show a bubble explaining why not.
		if (_adWatchStatus == AdWatchStatus.None) {
			RMFrameManager.Instance.ShowWatchAdCoins (GameManager.Instance.CurrentCoins);
		} else
		{
			if (_adWatchStatus == AdWatchStatus.Error)
			{
				_watchAdBubble.SetText (Localizer.GetText("message.online"));
			}
			else
			{
				_watchAdBubble.SetText (Localizer.GetText("message.watched"));
			}
			_watchAdBubble.Show ();
		}
	}

	public void DidPressKeepPlaying()
	{
		AudioManager.Instance.PlaySFX(AudioId.MenuClose);
		endTrialPanel.SetActive (false);
		endTrialFade.SetActive (false);
		postGamePanel.SetActive (true);
	}

	/// <summary>
	/// Ends the trial and reloads the scene without autoplay; unlike the home path it does not call
	/// DidPressBack.
	/// </summary>
	public void DidPressEndTrial()
	{
		AudioManager.Instance.PlaySFX(AudioId.MenuClose);
		AudioManager.Instance.PlayTitleBGM (1f);
		SingletonBehaviour<PlayerDataManager>.Instance.EndTrial ();

		//Reload Scene for new index
		EventManager.Instance.TriggerEvent(new UniversalEvents.ReloadGameScene { autoPlay = false });
	}

	/// <summary>
	/// Changes only the sprite outline; the outline colour still follows _adWatchStatus, which is
	/// left unchanged.
	/// </summary>
	public void DisableWatchAds()
	{
		_watchAdButton.SetSpriteOutline (_inactiveSprite);
		UpdateCoinsText ();
	}

	public void SetVideoButtonActivity(bool isActive)
	{
		if (isActive) {
			EnableWatchAds ();
		} else {
			DisableWatchAds ();
		}
	}

	public void EnableWatchAds()
	{
		_watchAdButton.SetSpriteOutline (_activeSprite);
		watchAdButton.enabled = true;
		// Resetting to None makes the button open the ad frame again and gives the active outline
		// colour in UpdateCoinsText.
		_adWatchStatus = AdWatchStatus.None;
		getCoinsButton.interactable = true;
		UpdateCoinsText ();
	}

    public override void DidPressAndroidBack()
    {
        // Ignored unless this frame has focus; then it behaves like the home button after the base
        // handling.
        if (isFocused) {
            base.DidPressAndroidBack();
            DidPressHome();
        }
    }
}
