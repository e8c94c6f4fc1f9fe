using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;

/// <summary>
/// Sells one capsule for Balance.GACHAPON_COST coins; the capsule is opened by the reward frame,
/// which shows over this one while it is minimized.
/// </summary>
public class GachaponFrame : ScalingFrame
{
    [SerializeField] private Text costText;
    [SerializeField] private Button buyButton;

    void Start()
    {
        costText.text = Balance.GACHAPON_COST.ToString("n0");
        DidFocus();
    }

    public override void DidFocus()
    {
        base.DidFocus();
        buyButton.interactable = SingletonBehaviour<PlayerDataManager>.Instance.GetCoins() >= Balance.GACHAPON_COST;
    }

    public void DidPressBuy()
    {
        SingletonBehaviour<PlayerDataManager>.Instance.ConsumeCoins(Balance.GACHAPON_COST);
        SingletonBehaviour<GachaManager>.Instance.RandomizeRarity(1);
        RMAnalyticsHelper.OnGachaponPurchased(new GachaponPurchasedData());
        RMFrameManager.Instance.MinimizeCurrent(true);
        RMFrameManager.Instance.ShowGachaponOpenRewardFrame();
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            DidPressBack();
        }
    }
}
