using UnityEngine;
using UnityEngine.UI;
using Lanretor.Events;
using Lanretor.Util;

/// <summary>
/// Thanks the player after a live purchase. Closing it plays the coin burst of the purchased coins
/// (from the pressed row, or at the stored spawn position) and lets the coin HUD count them up.
/// </summary>
public class ThankYouFrame : ScalingFrame
{
    [SerializeField] private Text coinsText;

    void Start()
    {
        double coins = PurchaseReceiver.Instance.lastCoinAmountPurchased;
        coinsText.text = coins > 0 ? "+" + coins.ToString("n0") : string.Empty;
    }

    public override void DidPressBack()
    {
        PurchaseReceiver receiver = PurchaseReceiver.Instance;
        double coins = receiver.lastCoinAmountPurchased;
        if (coins > 0)
        {
            if (receiver.coinBurstCallback != null)
            {
                receiver.coinBurstCallback(coins);
            }
            else
            {
                SingletonBehaviour<CoinBurstSpawner>.Instance.SpawnCoinBurst(receiver.spawnPosition, coins, -20f);
            }
            SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UpdateResourceEvent(0.85f, coins));
        }
        receiver.lastCoinAmountPurchased = 0;
        receiver.coinBurstCallback = null;
        base.DidPressBack();
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            DidPressBack();
        }
    }
}
