/*
 * Runs one tutorial at a time from three TutorialData assets, unlocked in the order ingame, gacha,
 * rivr by tutorial keys saved in PlayerDataManager. LoadTutorialData subscribes to button,
 * condition, frame-loaded and action events and forwards their keys to the active data. Completion
 * saves the key, and EndTutorial removes those listeners. Action events also steer shared state: a
 * tap button that can be shown or hidden for a timed period, a full-result flag, early key saving
 * and the shark switch. After each loading screen the gacha tutorial and, when flagged, the rivr
 * tutorial are tried.
 */
using System.Collections;
using System.Collections.Generic;
using Lanretor.EventArgs;
using UnityEngine.UI;
using UnityEngine;
using Lanretor.Util;
using Lanretor.Events;
using Lanretor.UI;
using UnityEngine.Events;

namespace Tutorial
{
	public class TutorialManager: SingletonBehaviour<TutorialManager>
	{
		[HideInInspector]
		public static System.Collections.Hashtable dictionary;

		public Button tapButton;
		public TutorialCutout cutout;

		TutorialData currentData;

		public TutorialData rivrTutorial;
		public TutorialData gachaTutorial;
		public TutorialData ingameTutorial;
		
		

		/// <summary>
		/// Set by LoadTutorialData and cleared by EndTutorial, together with currentData.
		/// </summary>
		public bool hasTutorial;

		public bool testMode;

		/// <summary>
		/// The running ActivateTapForDuration; while it is non-null, a tap in DidTap cuts the timed
		/// period short.
		/// </summary>
		private Coroutine _tapSkipRoutine;

		/// <summary>
		/// Button state applied when the timed period ends or is skipped.
		/// </summary>
		private bool endValue;

		private bool _showFullResult = true;

		/// <summary>
		/// Outside a tutorial this is true; during one it follows the last ACTIVATE_FULL_RESULT
		/// value, which nothing shown here resets between tutorials.
		/// </summary>
		public bool ShowFullResult
		{
			get
			{
				if(hasTutorial == false)
				{
					return true;
				}
				else
				{
					return _showFullResult;
				}
			}
		}
		/// <summary>
		/// Only the registered instance initializes; any other copy destroys its GameObject.
		/// </summary>
		protected override void Awake()
		{
			if(SingletonBehaviour<TutorialManager>.Instance != null)
			{
				if(SingletonBehaviour<TutorialManager>.Instance == this)
				{
					Initialize();
				}
				else
				{
					Destroy(gameObject);
				}
				
			}
		}

		/// <summary>
		/// Gacha is tried first, and rivr only while GameDataManager flags it; the flag is cleared
		/// after the attempt whether or not rivr loaded. Because rivr needs the gacha key, it
		/// cannot start in the same pass that starts gacha.
		/// </summary>
		private void DidHideLoading(UniversalEvents.LoadingScreenEnded loadingEvent)
		{
			if(IsTutorialFinished() == false)
			{
				SingletonBehaviour<TutorialManager>.Instance.TryLoadGachaTutorial();
				if(GameDataManager.Instance.ShouldShowRivrTutorial)
				{
					SingletonBehaviour<TutorialManager>.Instance.TryLoadRivrTutorialWithDays();
					GameDataManager.Instance.UpdateShouldShowRivrTutorial(false);
				}
				
			}
		}

		void Initialize()
		{
			
		}

		/// <summary>
		/// Rivr also needs at least Balance.TUTORIAL_RIVR_GAMES_UNTIL games played; with a
		/// threshold of 3 and 2 games played, this returns false.
		/// </summary>
		public bool ShouldShowRivrTutorialWithDaysPlayed()
		{
			if(!ShouldShowRivrTutorial())
				return false;

			if(SingletonBehaviour<PlayerDataManager>.Instance.GetTotalGamesPlayedCount() 
				< Balance.TUTORIAL_RIVR_GAMES_UNTIL)
			{
				return false;
			}
			return true;
		}

		public bool ShouldShowRivrTutorial()
		{
			// Because == binds tighter than &&, this reads as ingame done and gacha done and rivr
			// not done.
			return SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(ingameTutorial.tutorialKey)
			&& SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(gachaTutorial.tutorialKey)
			&& SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(rivrTutorial.tutorialKey) == false;
		}

		public bool ShouldShowGachaTutorial()
		{
			return SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(ingameTutorial.tutorialKey)
			&& SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(gachaTutorial.tutorialKey) == false;
		}

		public bool ShouldShowInitialTutorial()
		{
			return SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(ingameTutorial.tutorialKey) == false;
		}

		/// <summary>
		/// True only when all three keys are saved.
		/// </summary>
		public bool IsTutorialFinished()
		{
			return SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(ingameTutorial.tutorialKey)
					&& SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(gachaTutorial.tutorialKey)
					&& SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(rivrTutorial.tutorialKey);
		}

		public void TryLoadIngameTutorial()
		{
			if(testMode)
			{
				return;
			}
			if(ShouldShowInitialTutorial())
			{
				LoadTutorialData(ingameTutorial);
			}
		}

		public void TryLoadGachaTutorial()
		{
			// Returning when gacha is already current keeps LoadTutorialData from ending it and
			// restarting it midway.
			if(testMode || currentData == gachaTutorial)
			{
				return;
			}
			if(ShouldShowGachaTutorial())
			{
				LoadTutorialData(gachaTutorial);
				RMAnalyticsHelper.OnTutorialStarted(gachaTutorial.tutorialKey);
			}

		}

		public bool TryLoadRivrTutorial()
		{
			if(testMode)
			{
				return false;
			}
			if(currentData == rivrTutorial)
			{
				return false;
			}
			if(ShouldShowRivrTutorial())
			{
				LoadTutorialData(rivrTutorial);
				RMAnalyticsHelper.OnTutorialStarted(rivrTutorial.tutorialKey);
				return true;
			}
			return false;
		}

		public bool TryLoadRivrTutorialWithDays()
		{
			if(testMode)
			{
				return false;
			}
			if(currentData == rivrTutorial)
			{
				return false;
			}
			if(ShouldShowRivrTutorialWithDaysPlayed())
			{
				LoadTutorialData(rivrTutorial);
				RMAnalyticsHelper.OnTutorialStarted(rivrTutorial.tutorialKey);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The check keeps a key already earned through EARN_TUTORIAL_KEY from being added again on
		/// completion.
		/// </summary>
		private void SaveTutorialKey(string tutorialKey)
		{
			if(SingletonBehaviour<PlayerDataManager>.Instance.IsTutorialKeyAdded(tutorialKey) == false)
			{
				SingletonBehaviour<PlayerDataManager>.Instance.AddTutorialKey(tutorialKey);
			}
		}

		public void OnTutorialDataComplete(string tutorialKey)
		{
			RMAnalyticsHelper.OnTutorialCompleted();
			SaveTutorialKey(tutorialKey);
			EndTutorial();
		}

		/// <summary>
		/// Any existing tutorial is ended first, so its listeners and completion handler are
		/// detached before the new data takes over. These four listeners exist only between this
		/// call and EndTutorial.
		/// </summary>
		public void LoadTutorialData(TutorialData data)
		{
			if(currentData != null)
			{
				EndTutorial();
			}
			currentData = data;
			hasTutorial = true;
			SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.ButtonPressEvent>(OnButtonPress);
			SingletonBehaviour<EventManager>.Instance.AddListener<TutorialConditionEvent>(OnTutorialConditionReceive);
			SingletonBehaviour<EventManager>.Instance.AddListener<FrameLoadedEvent>(OnFrameLoaded);
			SingletonBehaviour<EventManager>.Instance.AddListener<TutorialActionEvent>(OnTutorialActionReceive);
			currentData.OnTutorialComplete += OnTutorialDataComplete;
			currentData.Start();

			GameDataManager.Instance.currentTutorialActive = data.tutorialKey;
		}

		/// <summary>
		/// Needs currentData to be set, because it unhooks the completion handler from it.
		/// </summary>
		public void EndTutorial()
		{
			hasTutorial = false;
			var eventManager = SingletonBehaviour<EventManager>.Instance;
			if(eventManager!= null)
			{
				eventManager.RemoveListener<UniversalEvents.ButtonPressEvent>(OnButtonPress);
				eventManager.RemoveListener<TutorialConditionEvent>(OnTutorialConditionReceive);
				eventManager.RemoveListener<FrameLoadedEvent>(OnFrameLoaded);
				eventManager.RemoveListener<TutorialActionEvent>(OnTutorialActionReceive);
			}
			currentData.OnTutorialComplete -= OnTutorialDataComplete;
			currentData = null;

		}
		
		
		public void OnEnable()
		{
			var eventManager = SingletonBehaviour<EventManager>.Instance;
			eventManager.AddListener<UniversalEvents.LoadingScreenEnded>(DidHideLoading);
		}

		public void OnDisable()
		{
			// An active tutorial torn down with the component counts as failed for analytics when
			// GameDataManager reports the initial tutorial as active.
			if(hasTutorial == true)
			{
				if(GameDataManager.Instance.IsInitialTutorialActive)
				{
					RMAnalyticsHelper.OnTutorialFailed();
				}
				EndTutorial();
			}
			var eventManager = SingletonBehaviour<EventManager>.Instance;
			if(eventManager!= null)
			{
				eventManager.RemoveListener<UniversalEvents.LoadingScreenEnded>(DidHideLoading);
			}
		}

		/// <summary>
		/// While a timed tap period runs, a tap cancels it, broadcasts did_tap_next for listeners
		/// such as SkipListener, and applies endValue at once. OnTutorialConditionReceive ignores
		/// that broadcast, so it does not also advance the data. Otherwise the tap goes straight to
		/// the active data.
		/// </summary>
		public void DidTap()
		{		
			if(currentData != null)
			{			
				if(_tapSkipRoutine != null)
				{
					StopCoroutine(_tapSkipRoutine);
					_tapSkipRoutine = null;
					SingletonBehaviour<EventManager>.Instance.TriggerEvent(new TutorialConditionEvent("did_tap_next"));
					SetEndTap(endValue);
				}
				else if(currentData != null)
				{
					currentData.ReceiveEvent("did_tap_next");
				}
			}
		}

		public void OnFrameLoaded(FrameLoadedEvent frameLoadEvent)
		{
			if(currentData != null)
				currentData.ReceiveEvent(frameLoadEvent.key);
		}

		public void OnButtonPress(UniversalEvents.ButtonPressEvent pressEvent)
		{
			if(currentData != null)
				currentData.ReceiveEvent(pressEvent.key);
		}

		public void OnTutorialConditionReceive(TutorialConditionEvent tutorialEvent)
		{
			// did_tap_next is filtered out because DidTap delivers taps to the data directly.
			if(currentData != null && tutorialEvent.eventKey != "did_tap_next")
				currentData.ReceiveEvent(tutorialEvent.eventKey);
		}

		public void OnTutorialActionReceive(TutorialActionEvent actionEvent)
		{				
			if(actionEvent != null)
			{
				// Table values are cast from object, so showFull and isActive must be stored as
				// bool and duration as float.
				if(actionEvent.eventKey == "ACTIVATE_FULL_RESULT")
				{
					if(actionEvent.table.ContainsKey("showFull"))
					{
						_showFullResult = (bool)actionEvent.table["showFull"];
					}
				}
				else if(actionEvent.eventKey == "ACTIVATE_TAP")
				{
					if(actionEvent.table.ContainsKey("isActive"))
					{
						endValue =  (bool)actionEvent.table["isActive"];
						if(actionEvent.table.ContainsKey("duration"))
						{
							var duration = (float)actionEvent.table["duration"];
							if(_tapSkipRoutine != null)
							{
								StopCoroutine(_tapSkipRoutine);
							}
							// Replaces any running timed period; the button shows the opposite of
							// endValue until the duration elapses.
							_tapSkipRoutine = StartCoroutine(ActivateTapForDuration(duration, endValue));
						}
						else
						{
							tapButton.gameObject.SetActive(endValue);
						}
					}
				}
				else if(actionEvent.eventKey == "SKIP_TOUCHES")
				{
					// Unlike ACTIVATE_TAP, duration is read without a check here. The button is
					// shown for that long and then hidden, or hidden at once if tapped.
					var duration = (float)actionEvent.table["duration"];
					endValue =  false;
					if(_tapSkipRoutine != null)
					{
						StopCoroutine(_tapSkipRoutine);
					}
					_tapSkipRoutine = StartCoroutine(ActivateTapForDuration(duration, endValue));
				}
				else if(actionEvent.eventKey == "EARN_TUTORIAL_KEY")
				{
					// Saves the key before the data completes, so the tutorial counts as done even
					// if it is later interrupted.
					if(currentData != null &&
						string.IsNullOrEmpty(currentData.tutorialKey) == false)
					{
						SaveTutorialKey(currentData.tutorialKey);
					}
					
				}
				else if(actionEvent.eventKey == "ACTIVATE_SHARK")
				{
					if(currentData != null && actionEvent.table.ContainsKey("isActive"))
					{
						((ChaserGameManager)SingletonBehaviour<GameManager>.Instance).SharkEnabled =  (bool)actionEvent.table["isActive"];
					}
				}
				
			}
		}

		/// <summary>
		/// Waits in real time, so timeScale does not stretch the period; for example, duration 2
		/// with valueAtEnd false shows the button for 2 seconds and then hides it.
		/// </summary>
		IEnumerator ActivateTapForDuration(float duration, bool valueAtEnd)
		{
			tapButton.gameObject.SetActive(!valueAtEnd);
			yield return new WaitForSecondsRealtime(duration);
			SetEndTap(valueAtEnd);
			_tapSkipRoutine = null;
		}

		void SetEndTap(bool value)
		{
			tapButton.gameObject.SetActive(value);
		}

		

	}

	/// <summary>
	/// Carries an action key and a Hashtable of loosely typed arguments, read by TutorialManager
	/// and TutorialCutout.
	/// </summary>
	public class TutorialActionEvent : Lanretor.Events.GameEvent
	{
		public string eventKey;
		public System.Collections.Hashtable table;

		public TutorialActionEvent(string key, System.Collections.Hashtable table)
		{
			this.eventKey = key;
			this.table = table;
		}
	}

	/// <summary>
	/// Carries only a key; TutorialManager forwards it to the active data, and SkipListener watches
	/// for did_tap_next.
	/// </summary>
	public class TutorialConditionEvent : Lanretor.Events.GameEvent
	{
		public string eventKey;

		public TutorialConditionEvent(string key)
		{
			this.eventKey = key;
		}
	}
}
