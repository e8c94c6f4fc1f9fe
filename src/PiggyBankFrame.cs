/*
 * Runs the piggy bank shop screen: it shows the stored pig coins, the product price and a buy
 * button that starts the piggy bank purchase. AnimatePurchase sets isAnimating and plays the
 * "Break" animation, and while the flag is set, back presses are ignored. PlayPiggyPopParticles
 * credits the pig coins to the main balance, and DidFinishParticles clears the flag and hides the
 * frame. So the flag is set by the first of these steps and cleared only by the last.
 */
using Lanretor.Monetization;
using Lanretor.UI;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;
public class PiggyBankFrame : ScalingFrame
{
    public InAppList inAppList;
	public Image pigImage;
	public Text quantity;
	public Button buyButton;
	public Text priceText;
    public Animator animator;
    [SerializeField] private CoinRewardBurst coinRewardBurst;
    private bool isAnimating;
    public ParticleSystem particles;
    void Start()
	{
        this.UpdatePigCoins();
        this.UpdateButtonStatus();
        // Uses the store price when PurchaseManager returns one, and otherwise falls back to the
        // priceString from the in-app list.
        string priceForProductId = SingletonBehaviour<PurchaseManager>.Instance.GetPriceForProductId(this.inAppList.piggyBankInApp.productID);
        if (priceForProductId != null)
        {
            this.priceText.text = priceForProductId;
        }
        else
        {
            this.priceText.text = this.inAppList.piggyBankInApp.priceString;
        }
	}

    public override void DidPressBack()
    {
        // Back presses are dropped while the break sequence runs, so the frame cannot close before
        // DidFinishParticles.
        if(!isAnimating)
            base.DidPressBack();
    }

    public override void DidPressAndroidBack()
	{
		if(isFocused)
		{
			base.DidPressAndroidBack();

			DidPressBack();
		}
	}
    
    public void DidPressBuy()
    {
        SingletonBehaviour<PurchaseReceiver>.Instance.isInitiallyRestoring = false;
        SingletonBehaviour<PurchaseManager>.Instance.Purchase(this.inAppList.piggyBankInApp.productID);
    }

    private void UpdatePigCoins()
    {
        this.quantity.text = Localizer.GetFormattedText("shop.bank.inside", SingletonBehaviour<PlayerDataManager>.Instance.GetPigCoins().ToString());
    }

    private void UpdateButtonStatus()
    {
        // The button is disabled only when pig coins are exactly zero. Nothing in this frame
        // enables it again.
        if (SingletonBehaviour<PlayerDataManager>.Instance.GetPigCoins() == 0.0)
        {
            this.buyButton.interactable = false;
        }
    }


    public void AnimatePurchase()
    {
        isAnimating = true;
        animator.SetTrigger("Break");
        UpdateButtonStatus();
    }

    public void PlayPiggyPopParticles()
    {
        // Order matters here: the previous balance is recorded, and AddCoins and SpawnCoinBurst
        // both read GetPigCoins, all before ConsumePigCoins runs.
        SingletonBehaviour<GameManager>.Instance.coinsBeforeGain = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetCoins();
        SingletonBehaviour<PlayerDataManager>.Instance.AddCoins(SingletonBehaviour<PlayerDataManager>.Instance.GetPigCoins(), 0.85f);
        SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst(transform.position, SingletonBehaviour<PlayerDataManager>.Instance.GetPigCoins(), -20);
        SingletonBehaviour<PlayerDataManager>.Instance.ConsumePigCoins();
        particles.Play();
        UpdatePigCoins();
    }

    public void DidFinishParticles()
    {
        // Clearing the flag first lets back presses work again before the frame is hidden.
        isAnimating = false;
        RowanMcpaddles.RMFrameManager.Instance.HideCurrent(true);
    }
}
