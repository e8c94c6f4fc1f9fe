/*
 * Builds the in-app shop screen and keeps its prices, coin-multiplier state and rotating promo
 * offer current. Start creates one InAppItem row per listed product and points each row back at
 * this frame. Each time the frame gains focus, Refresh rewrites the piggy-bank and multiplier
 * labels, preferring the store's price and falling back to the list's priceString. ShowPromo asks
 * RMPromoManager for the promo sets, picks one by advancing GachaManager.lastSetIndex, and stores
 * its end date and matching InAppData. Update then counts down to that end date and fetches the
 * next set when the countdown reaches zero.
 */
using EnhancedUI.EnhancedScroller;
using Lanretor.Monetization;
using Lanretor.PlayFab;
using Lanretor.UI;
using Lanretor.Util;
using NorriZo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InAppFrame : ScalingFrame, IInAppItemSource
{
    [SerializeField]
    private InAppList inAppList;
    [SerializeField]
    private GameObject inAppItem;
    [SerializeField]
    private Transform container;
    public Text piggyBankPrice;
    public Text piggyBankCoins;
    public Text coinMultiplierPrice;
    public Button coinMultiplierButton;
    [SerializeField]
    private MessageBubble _multiplierBubble;

    public Button promoButton;
    public Text promoButtonBannerTitle;
    public Text promoButtonXValueText;
    public Text promoButtonDescriptionText;
    public Image promoButtonImage;
    public Text promoButtonCostText;
    public Text promoButtonOfferEndsText;
    [SerializeField]
    CoinDoublerButtonFX coinDoublerFX;

    Animator _animator;
    DateTime expiryDate;
    InAppData inAppData;

    /// <summary>
    /// Runs once the frame exists; the promo button stays hidden until ShowPromo finds a set with
    /// items. When another frame is already current, the background fade-in is turned off.
    /// </summary>
    void Start()
    {
        foreach (var inapp in inAppList.GetInAppList())
        {
            var item = Instantiate(inAppItem, container);
            item.GetComponent<InAppItem>().SetData(inapp);
            item.GetComponent<InAppItem>().inAppSource = this;
        }
        promoButton.gameObject.SetActive(false);
        _animator = GetComponent<Animator>();
        if (RMFrameManager.Instance.CurrentFrame != null)
        {
            _animator.SetBool("FadeInBG", false);
        }
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public override void DidFocus()
    {
        base.DidFocus();
        Refresh();
    }

    /// <summary>
    /// Plays the Exit animation first and calls the base back handler 0.25 seconds later. BaseBack
    /// exists so that Invoke can reach the base method by name.
    /// </summary>
    public override void DidPressBack()
    {
        _animator.SetTrigger("Exit");
        Invoke("BaseBack", 0.25f);
    }
    void BaseBack()
    {
        base.DidPressBack();
    }

    /// <summary>
    /// Each price label prefers the store's price and uses the list's priceString when the store
    /// returns null. The multiplier button is only made interactable here, in the not-bought
    /// branch.
    /// </summary>
    public void Refresh()
    {
        piggyBankCoins.text = PlayerDataManager.Instance.GetPigCoins().ToString();
        var price = PurchaseManager.Instance.GetPriceForProductId(inAppList.piggyBankInApp.productID);
        if (price != null)
        {
            piggyBankPrice.text = price;
        }
        else
        {
            piggyBankPrice.text = inAppList.piggyBankInApp.priceString;
        }
        if (PlayerDataManager.Instance.IsCoinMultiplierBought())
        {
            if (coinDoublerFX != null)
            {
                coinDoublerFX.activationEffect();
            }
            coinMultiplierPrice.text = Localizer.GetText("shopitem.doubler.activated");
        }
        else
        {
            var multiplierPrice = PurchaseManager.Instance.GetPriceForProductId(inAppList.coinMultInApp.productID);
            if (multiplierPrice != null)
            {
                coinMultiplierPrice.text = multiplierPrice;
            }
            else
            {
                coinMultiplierPrice.text = inAppList.coinMultInApp.priceString;
            }
            coinMultiplierButton.interactable = true;
        }
    }

    public void DidPressPiggyBank()
    {
        RMFrameManager.Instance.ShowPiggyBankFrame();
    }

    /// <summary>
    /// If the store reports the multiplier as owned but player data does not, the purchase is
    /// restored instead of bought again. If it is already marked bought, the bubble shows the owned
    /// message instead.
    /// </summary>
    public void DidPressCoinMultiplier()
    {
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        if (!PlayerDataManager.Instance.IsCoinMultiplierBought())
        {
            if (PurchaseManager.Instance.CheckIfItemOwned(inAppList.coinMultInApp.productID))
            {
                PurchaseManager.Instance.RestoreSingleItem(inAppList.coinMultInApp.productID);
            }
            else
            {
                PurchaseManager.Instance.Purchase(inAppList.coinMultInApp.productID);
            }
        }
        else
        {
            _multiplierBubble.SetText(Localizer.GetText("message.owned"));
            _multiplierBubble.Show();
        }

    }

    void Update()
    {
        // The countdown only ticks while the promo button is visible.
        base.Update();
        if (promoButton.gameObject.activeSelf)
        {
            UpdateTimer();
        }
    }

    /// <summary>
    /// Uses local time against expiryDate, which ShowPromo copies from the chosen set's endDate.
    /// Negative differences are clamped, so an expired offer reads 0.
    /// </summary>
    public int TimeRemainingToCollect()
    {
        DateTime now = DateTime.Now;

        TimeSpan timeDiff = expiryDate - now;
        int timeRemaining = (int)timeDiff.TotalSeconds;
        if (timeRemaining < 0)
        {
            timeRemaining = 0;
        }
        return timeRemaining;
    }

    void UpdateTimer()
    {
        int remainingTime = TimeRemainingToCollect();

        if (remainingTime < 0)
            remainingTime = 0;

        // For 3725 seconds this gives hours "01", minutes 125 / 60 = "02" and seconds 125 % 60 =
        // "05", so the text is 01:02:05. For 125 seconds the hours are 0, so it shows 02:05.
        string hours = Mathf.Floor(remainingTime / 3600).ToString("00");
        string minutes = (((remainingTime % 3600) / 60)).ToString("00");
        string seconds = (((remainingTime % 3600) % 60)).ToString("00");
        if (int.Parse(hours) > 0)
            promoButtonOfferEndsText.text = hours + ":" + minutes + ":" + seconds;
        else
            promoButtonOfferEndsText.text = minutes + ":" + seconds;

        // At zero the text is replaced and RefreshPromo hides the button while it fetches the
        // next live set.
        if (remainingTime == 0)
        {
            promoButtonOfferEndsText.text = "Promo Over";
            RefreshPromo();
        }
    }

    /// <summary>
    /// At the end of the shown set: moves on to the next live set as when the shop opens, or hides
    /// the promo button when none is left.
    /// </summary>
    public void RefreshPromo()
    {
        ShowPromo();
    }

    /// <summary>
    /// Shows placeholder text and hides the button, then fills everything in from the fetch
    /// callback.
    /// </summary>
    public void ShowPromo()
    {
        promoButtonBannerTitle.text = "Loading...";
        promoButtonXValueText.text = "Loading...";
        promoButtonDescriptionText.text = "Loading...";
        promoButtonCostText.text = "Loading...";
        promoButton.enabled = false;
        promoButton.gameObject.SetActive(false);

        SingletonBehaviour<RMPromoManager>.Instance.FetchPromos((RMPromoManager rmPromoManager, List<PlayFabPromoItemSet> promoItemsSets) =>
        {
            promoButton.enabled = true;
            int index = 0;
            foreach (PlayFabPromoItemSet promoSet in promoItemsSets)
            {
                // Only the set at position (lastSetIndex + 1) % Count is used. For example, with
                // lastSetIndex 2 and three sets, (3) % 3 = 0 selects the first set, and
                // lastSetIndex becomes 3, so the next call selects the second set. With no sets
                // the loop body never runs and the button stays hidden.
                if ((GachaManager.Instance.lastSetIndex + 1) % promoItemsSets.Count != index++)
                {
                    continue;
                }
                expiryDate = promoSet.endDate;
                GachaManager.Instance.lastSetIndex++;

                Debug.Log("*********************PromoSetName: " + promoSet.name);
                Debug.Log("PromoSetID: " + promoSet.setID);

                if (promoSet.activeItems.Count <= 0)
                {
                    promoButton.gameObject.SetActive(false);
                }
                else
                {
                    promoButton.gameObject.SetActive(true);
                }

                // Only the first active item is shown, because of the break at the end of this
                // loop. Its InAppData supplies the product that DidPressBuyBundleButton buys, with
                // the store price preferred over priceString.
                foreach (var item in promoSet.activeItems)
                {
                    foreach (var data in inAppList.GetPromoBundleInAppList())
                    {
                        if (data.productID == item)
                        {
                            inAppData = data;
                            promoButtonCostText.text = string.Empty + data.priceString;
                            var price = PurchaseManager.Instance.GetPriceForProductId(data.productID);
                            if (price != null)
                            {
                                promoButtonCostText.text = price;
                            }
                            break;
                        }
                    }

                    var promoItem = PlayFabPromoManager.Instance.availablePromoItemsDict[item];
                    Debug.Log("*********************PlayFabPromoItem:");
                    Debug.Log("productID: " + promoItem.productID);
                    Debug.Log("name: " + promoItem.name);
                    Debug.Log("type: " + promoItem.type);
                    Debug.Log("virtualCurrency: " + promoItem.virtualCurrency);
                    Debug.Log("virtualPrice: " + promoItem.virtualPrice);
                    Debug.Log("promoItem.customData[badge]: " + promoItem.customData["badge"]);

                    promoButtonBannerTitle.text = promoSet.name;
                    // Takes the first two characters of the item's badge custom data as the
                    // multiplier label.
                    promoButtonXValueText.text = (promoItem.customData["badge"] as string).Substring(0, 2);
                    promoButtonDescriptionText.text = promoItem.name;
                    foreach (var content in promoItem.contents)
                    {
                        Debug.Log("*********************PlayFabGameContent:");
                        Debug.Log("contentID: " + content.contentID);
                        Debug.Log("name: " + content.name);
                        Debug.Log("type: " + content.type);
                        Debug.Log("quantity: " + content.quantity);
                    }

                    // Every saved promo entry for this set records when it was shown, as a UTC
                    // string, and which item index was shown.
                    foreach (var promoData in PlayerDataManager.Instance.SaveData.PromoDataList)
                    {
                        if (promoData.SetID.Equals(promoSet.setID))
                        {
                            promoData.LastShownDate = DateTime.UtcNow.ToString();
                            promoData.LastShownItemIndex = promoSet.activeItems.IndexOf(item);
                        }
                    }

                    break;
                }
                break;
            }
        });
    }

    /// <summary>
    /// Buys whichever bundle ShowPromo last matched to the shown promo item. The frame's position
    /// is passed along as the spawn point.
    /// </summary>
    public void DidPressBuyBundleButton()
    {
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        PurchaseReceiver.Instance.spawnPosition = this.transform.position;
        PurchaseManager.Instance.Purchase(inAppData.productID);
    }

    /// <summary>
    /// These are required by IInAppItemSource and do nothing here; this frame's buttons call
    /// PurchaseManager directly.
    /// </summary>
    public void BuyItem(string productId)
    {
    }
    public void BuyItem(int coinsBought)
    {
    }
}
