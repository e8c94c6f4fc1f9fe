/*
 * Drives the header coin counter from resource-update and lock events. After a run, a pending
 * amount on GameManager appears in a pop-up panel, is doubled if the multiplier is bought, is
 * counted into the total over one second and is then cleared. Other gains count up from
 * coinsBeforeGain the same way. The isCounting flag, shared by both coroutines and RefreshCoins,
 * decides whether an update starts a count or cuts the running one short to the saved total.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Lanretor;
using Lanretor.Events;
using Lanretor.UI;
using Lanretor.Util;

public class CoinFrame : Frame
{
	public Text coinText;

	public GameObject rightPanel;

	private bool isCounting;

	public Image coinImage;

	public GameObject addCoinButton;

	[SerializeField] private GameObject coinsToAddPanel;
	private Animator coinsToAddAnimator;
	[SerializeField] private Text coinsToAddText;
	[SerializeField] private Animator _animator;
	[SerializeField] private Image doubleCoinImage;
	[SerializeField] private ParticleSystem shineFX;
	
	private bool canOpenInapp = true;

	/// <summary>
	/// Animators are looked up only when none is assigned in the inspector; the listeners added
	/// here are removed in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		SingletonBehaviour<EventManager>.Instance.AddListener<UpdateResourceEvent>(RefreshCoinsEvent);
		SingletonBehaviour<EventManager>.Instance.AddListener<UniversalEvents.ActivateBoolEvent>(LockObjectEvent);

		if (coinsToAddAnimator == null)
		{
			coinsToAddAnimator = coinsToAddPanel.GetComponent<Animator>();
		}
		if (_animator == null)
		{
			_animator = GetComponent<Animator>();
		}
	}

	private void OnDisable()
	{
		// Removal is skipped when the EventManager instance is null.
		EventManager instance = SingletonBehaviour<EventManager>.Instance;
		if (instance != null)
		{
			instance.RemoveListener<UpdateResourceEvent>(RefreshCoinsEvent);
			instance.RemoveListener<UniversalEvents.ActivateBoolEvent>(LockObjectEvent);
		}
	}

	public void DoPostGameAnimation(int p_coinsToAdd)
	{
		// Started by name, so RefreshCoins can stop it by the same string.
		StartCoroutine("postGameAnimationCoroutine", p_coinsToAdd);
	}

	private IEnumerator postGameAnimationCoroutine(int p_coinsToAdd)
	{


		isCounting = true;

		int coinsToAdd = p_coinsToAdd;
		int currentCoins = SingletonBehaviour<GameManager>.Instance.coinsBeforeRun;

		coinsToAddText.text = coinsToAdd.ToString();
		coinText.text = currentCoins.ToString();

		coinsToAddPanel.SetActive(true);
		coinsToAddAnimator.SetTrigger("Pop");

		yield return new WaitForSeconds(1f);

		// With the multiplier, the shown and counted amount doubles, after a one second pause.
		if (SingletonBehaviour<PlayerDataManager>.Instance.IsCoinMultiplierBought())
		{
			shineFX.Play();
			doubleCoinImage.gameObject.SetActive(true);
			coinsToAdd *= 2;
			coinsToAddText.text = coinsToAdd.ToString();
			yield return new WaitForSeconds(0.5f);
		}

		_animator.SetTrigger("Gain");

		float coinInterval = 0.25f / coinsToAdd;

		float coinDuration = 1f;
		float coinProgress = 0f;
		float initialCoins = currentCoins;
		float displayCoinsGained = coinsToAdd;
		// Example: with 100 coins before and 40 to add, progress 0.5 shows 120 in the total and 20
		// in the panel. Clamping progress to 1 makes the last frame show exactly 140 and 0.
		while (coinProgress < coinDuration)
		{
			coinProgress += Time.deltaTime;
			if (coinProgress > 1f)
			{
				coinProgress = 1f;
			}
			currentCoins = (int)(initialCoins + (coinsToAdd * (coinProgress / coinDuration)));
			coinText.text = currentCoins.ToString();
			displayCoinsGained = (int)(coinsToAdd - (coinProgress / coinDuration) * coinsToAdd);
			coinsToAddText.text = displayCoinsGained.ToString();


			yield return new WaitForEndOfFrame();
		}
		_animator.SetTrigger("StopGain");

		// Clearing the pending amount keeps a later RefreshCoins from replaying this animation.
		SingletonBehaviour<GameManager>.Instance.coinsToAdd = 0;
		coinsToAddAnimator.SetTrigger("PopExit");
		yield return new WaitForSeconds(0.450f);
		coinsToAddPanel.SetActive(false);

		isCounting = false;
		yield return null;


	}



	/// <summary>
	/// Counts an in-session gain up from coinsBeforeGain over one second with the same clamped
	/// progress, without the panel or the multiplier.
	/// </summary>
	IEnumerator animateCoinsCoroutine(int p_coinsToAdd)
	{
		isCounting = true;

		int coinsToAdd = p_coinsToAdd;
		int currentCoins = SingletonBehaviour<GameManager>.Instance.coinsBeforeGain;



		coinText.text = currentCoins.ToString();

		_animator.SetTrigger("Gain");

		float coinInterval = 0.0001f / coinsToAdd;

		float coinDuration = 1f;
		float coinProgress = 0f;
		float initialCoins = currentCoins;
		while (coinProgress < coinDuration)
		{
			coinProgress += Time.deltaTime;
			if (coinProgress > 1f)
			{
				coinProgress = 1f;
			}
			currentCoins = (int)(initialCoins + (coinsToAdd * (coinProgress / coinDuration)));
			coinText.text = currentCoins.ToString();


			yield return new WaitForEndOfFrame();
		}

		_animator.SetTrigger("StopGain");
		isCounting = false;
		yield return null;
	}


	void LockObjectEvent(UniversalEvents.ActivateBoolEvent objEvent)
	{
		// Only the "CoinFrameLock" key is handled; one flag sets both the press permission and the
		// add button's visibility.
		if(objEvent.ObjectKey == "CoinFrameLock")
		{
			canOpenInapp = objEvent.IsActive;
			addCoinButton.SetActive(objEvent.IsActive);
		}
	}

	// Use this for initialization

	private void Start()
	{
		RefreshCoins();
	}

	public void ShowRightPanel()
	{
		rightPanel.SetActive(true);

		if (RowanMcpaddles.RMFrameManager.Instance.FrameIDExists("inapp"))
		{
			addCoinButton.SetActive(false);
		}
		else
		{
			addCoinButton.SetActive(true);
		}
	}

	/// <summary>
	/// A pending post-game amount starts its animation. If a count is already running, the call
	/// instead stops it, clears the amount and shows the saved total. Otherwise a positive
	/// p_additionalCoins starts a count-up when idle, and every other call stops both coroutines
	/// and shows the saved total with n0 digit grouping.
	/// </summary>
	public void RefreshCoins(double p_additionalCoins = 0)
	{
		if (SingletonBehaviour<GameManager>.Instance.coinsToAdd > 0)
		{
			if (!isCounting)
			{
				DoPostGameAnimation(SingletonBehaviour<GameManager>.Instance.coinsToAdd);
			}
			else
			{
				StopCoroutine("postGameAnimationCoroutine");
				SingletonBehaviour<GameManager>.Instance.coinsToAdd = 0;
				coinText.text = ((int)SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.Coins).ToString("n0");
				isCounting = false;
			}
		}
		else
		{
			if (!isCounting && p_additionalCoins > 0)
			{
				// The double is truncated, so 49.9 animates 49.
				StartCoroutine("animateCoinsCoroutine", (int)p_additionalCoins);
			}
			else
			{
				StopCoroutine("postGameAnimationCoroutine");
				StopCoroutine("animateCoinsCoroutine");
				coinText.text = ((int)SingletonBehaviour<PlayerDataManager>.Instance.SaveData.PlayerInfo.Resources.Coins).ToString("n0");
				isCounting = false;
			}
		}
	}

	public void RefreshCoinsEvent(UpdateResourceEvent updateEvent)
	{
		// Each event starts its own refresh after updateDelay seconds.
		StartCoroutine(RefreshCoinsCoroutine(updateEvent.updateDelay, updateEvent.additionalResource));
	}

    private IEnumerator RefreshCoinsCoroutine(float p_delay, double p_additionalCoins)
    {
        yield return new WaitForSeconds(p_delay);
        RefreshCoins(p_additionalCoins);
    }

    public void DidPressCoins()
    {
        // Does nothing while locked or while the "inapp" or "piggybank" frame is current; Shop is
        // recorded as the access location before the frame opens.
        if (canOpenInapp)
        {
            if (RowanMcpaddles.RMFrameManager.Instance.CurrentFrame.Identifier != "inapp")
            {
                if (RowanMcpaddles.RMFrameManager.Instance.CurrentFrame.Identifier != "piggybank")
                {
                    GameDataManager.Instance.shopAccessLocation = ShopItemPurchaseLocation.Shop;
                    RowanMcpaddles.RMFrameManager.Instance.ShowInAppFrame();
                }
            } 
        }
    }

}
