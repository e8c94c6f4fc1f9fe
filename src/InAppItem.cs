/*
 * Shows one shop row and starts its purchase. SetData fills in the localized title, quantity and
 * sprite, and uses the store price when it is available. The buy button gives PurchaseReceiver a
 * coin-burst callback and this row's position, then starts the purchase, so the reward effect
 * plays from the row that was pressed.
 */
using Lanretor.Monetization;
using Lanretor.UI;
using Lanretor.Util;
using UnityEngine;
using UnityEngine.UI;

public interface IInAppItemSource
{
    void BuyItem(string productId);
    void BuyItem(int coinsBought);
}

public class InAppItem : MonoBehaviour
{
    public Text title;
    public Image image;
    public Text quantity;
    public Text price;
    public IInAppItemSource inAppSource;
    InAppData inAppData;

    [SerializeField]
    CoinRewardBurst coinRewardBurst;

    public void SetData(InAppData data)
    {
        inAppData = data;
        title.text = Localizer.GetText(data.name);
        quantity.text = data.quantity.ToString();

        price.text = data.priceString;

        image.sprite = data.image;
        // Resizes the image to the sprite's own pixel size.
        image.SetNativeSize();

        var priceString = PurchaseManager.Instance.GetPriceForProductId(data.productID);
        if (priceString != null)
        {
            price.text = priceString;
        }
    }

    void PlayCoinParticles(double p_coinsToAdd)
    {
        // Passes the coin amount through to the burst at this row's position, with volume -20.
        CoinBurstSpawner.Instance.SpawnCoinBurst(transform.position, p_coinsToAdd, volume: -20);
    }

    public void DidPressBuyButton()
    {
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        PurchaseReceiver.Instance.coinBurstCallback = PlayCoinParticles;
        PurchaseReceiver.Instance.spawnPosition = this.transform.position;
        PurchaseManager.Instance.Purchase(inAppData.productID);
    }
}
