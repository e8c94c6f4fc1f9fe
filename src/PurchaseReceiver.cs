/*
 * Turns purchase and restore callbacks from PurchaseManager into in-game rewards and prompts.
 * Start makes PlayFabManager the validator, and OnEnable/OnDisable attach and detach the four
 * handlers. A validated product id goes to PurchaseItem, which checks it against each catalog
 * independently (coin bundles, coin multiplier, piggy bank, characters and skins, promo bundles),
 * grants every match, then raises DidPurchaseInapp. The shared isInitiallyRestoring flag starts
 * true and suppresses failure prompts and some thank-you frames for deliveries during the initial
 * restore; DummyPurchase sets it false. Failure reasons and validation results are mapped to
 * localization keys for the shown messages.
 */
using System.Collections.Generic;
using UnityEngine;

using Lanretor.Monetization;
using Lanretor.PlayFab;
using Lanretor.Events;
using Lanretor.Util;
using Lanretor.UI;

using UnityEngine.Purchasing;

using NorriZo;

public class PurchaseReceiver : SingletonBehaviour<PurchaseReceiver>
{
    /// <summary>
    /// Signature of the two effect callbacks below, each taking one double amount.
    /// </summary>
    public delegate void voidDelegate(double p_param);

#region Public Properties
    /// <summary>
    /// Must be set before any purchase arrives: PurchaseItem dereferences it and its coinMultInApp
    /// and piggyBankInApp without null checks.
    /// </summary>
    public InAppList inAppList;
    /// <summary>
    /// Maps product ids to CharacterSkinItem entries; the entry's skinKey decides whether a pack, a
    /// base character or a single skin is granted.
    /// </summary>
    public CharacterInappList characterInappList;

    public Vector3 spawnPosition;
    /// <summary>
    /// Set to the bundle quantity by PurchaseCoinBundle; the restoring path posts it in an
    /// UpdateResourceEvent and resets it to 0, while the normal path leaves it set.
    /// </summary>
    public double lastCoinAmountPurchased = 0;

    public voidDelegate coinBurstCallback;
    public voidDelegate coinDoublerEffectCallback;
#endregion

#region Private Properties
    /// <summary>
    /// Cached in Start; OnDisable declares its own local of the same name instead of using this
    /// field.
    /// </summary>
    PurchaseManager _purchaseManager;
#endregion

    /// <summary>
    /// Starts true, so OnPurchaseSuccess treats deliveries as restores: no NewInAppBought count, no
    /// validation-failure prompt, no thank-you frame for coin bundles.
    /// </summary>
    public bool isInitiallyRestoring = true;

    /// <summary>
    /// Unity calls OnEnable before Start, so the handlers are already attached when the validator
    /// is assigned here.
    /// </summary>
    public void Start()
    {
        _purchaseManager = PurchaseManager.Instance;
        _purchaseManager.Validator = PlayFabManager.Instance;
    }

    /// <summary>
    /// Paired with OnDisable so that disabling and re-enabling does not attach each handler twice.
    /// </summary>
    void OnEnable()
    {
        PurchaseManager.Instance.PurchaseCompleted += OnPurchaseSuccess;
        PurchaseManager.Instance.PurchaseFailed += OnPurchaseFail;
        PurchaseManager.Instance.RestoreCompleted += OnRestoreItemSuccess;
        PurchaseManager.Instance.RestoreFinished += OnRestoreItemFinished;
    }

    void OnDisable()
    {
        PurchaseManager _purchaseManager = PurchaseManager.Instance;
        // Handlers are only detached when a manager instance exists at this point.
        if (_purchaseManager != null)
        {
            _purchaseManager.PurchaseCompleted -= OnPurchaseSuccess;
            _purchaseManager.PurchaseFailed -= OnPurchaseFail;
            _purchaseManager.RestoreCompleted -= OnRestoreItemSuccess;
            PurchaseManager.Instance.RestoreFinished -= OnRestoreItemFinished;
        }
    }

    /// <summary>
    /// Only a Success result grants anything, and isInitiallyRestoring is passed as the restore
    /// flag. Any other result shows a localized prompt unless restoring, e.g. InvalidReceipt with
    /// the flag false shows the text for "prompts.purchase.validation.invalidreceipt".
    /// </summary>
    private void OnPurchaseSuccess(PurchaseManager manager, Product product, ValidationResult result)
    {
        if (result == ValidationResult.Success)
        {
            PurchaseItem(product.definition.id, product, isInitiallyRestoring);
        }
        else
        {
            if (!isInitiallyRestoring)
            {
                string key = GetKeyForResult(result);
                RMFrameManager.Instance.ShowPurchaseFailed(Localizer.GetText(key));
            }
        }
    }
    /// <summary>
    /// Restored products are always granted with bIsRestore true, so no purchase is counted and the
    /// character, skin, pack and multiplier paths skip analytics and thank-you frames. A failed
    /// item only hides the loading screen and shows no message.
    /// </summary>
    private void OnRestoreItemSuccess(PurchaseManager manager, Product product, ValidationResult result)
    {
        if (result == ValidationResult.Success)
        {
            PurchaseItem(product.definition.id, product, true);
        }
        else
        {
            RMFrameManager.Instance.HideLoadingScreen();
        }
    }
    /// <summary>
    /// Runs once when a restore batch ends. The success message is a fixed English string; the key
    /// from the result is used only when the restore failed.
    /// </summary>
    private void OnRestoreItemFinished(bool isSuccessful, ValidationResult result)
    {
        RMFrameManager.Instance.HideLoadingScreen();

        string key = GetKeyForResult(result);

        string message = isSuccessful ? "Successfully restored purchased items." : Localizer.GetText(key);
        RMFrameManager.Instance.ShowBasicModal(message, Localizer.GetText("button.ok"));
    }

    /// <summary>
    /// Shows the prompt even while isInitiallyRestoring is true, unlike validation failures in
    /// OnPurchaseSuccess.
    /// </summary>
    private void OnPurchaseFail(PurchaseManager manager, Product product, PurchaseFailureReason reason)
    {
        string key = GetKeyForReason(reason);
        RMFrameManager.Instance.ShowPurchaseFailed(Localizer.GetText(key));
    }

    /// <summary>
    /// Grants without a store Product, so every product-dependent analytics call and transaction
    /// event is skipped. Clearing the flag on the singleton also affects all later store
    /// deliveries, which will show their UI.
    /// </summary>
    public void DummyPurchase(string productId)
    {
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        PurchaseItem(productId, null, false);
    }

    /// <summary>
    /// Each check is a separate if, not else-if, so an id listed in several catalogs receives every
    /// matching grant. The generic DidPurchaseInapp event is raised at the end even when no catalog
    /// matched.
    /// </summary>
    void PurchaseItem(string productID, Product product, bool bIsRestore = false)
    {
        // Only new purchases increase the bought count, so analytics reading
        // GetInAppsBoughtQuantity later in this call already include this one.
        if (!bIsRestore) {
            PlayerDataManager.Instance.NewInAppBought();
        }
        // Null when the id is not a coin bundle.
        InAppData data = inAppList.GetInAppDataForProductId(productID);

        if (data != null)
        {
            PurchaseCoinBundle(data, product);
        }

        if (productID == inAppList.coinMultInApp.productID)
        {
            PurchaseCoinMultiplier(product, bIsRestore);
        }

        if (productID == inAppList.piggyBankInApp.productID)
        {
            PurchasePiggyBank(product);
        }

        // "bundle" grants a whole pack, "default" the base character, and any other key one skin
        // of that character.
        CharacterSkinItem item = characterInappList.GetCharacterDataForProductId(productID);
        if (item != null)
        {
            if (item.skinKey == "bundle")
            {
                PurchaseBundle(item, product, bIsRestore);
            }
            else if (item.skinKey == "default")
            {
                PurchaseCharacter(item, product, bIsRestore);
            }
            else
            {
                PurchaseSkin(item, product, bIsRestore);
            }
        }

        // Null when the id is not a live promo bundle.
        InAppData promoBundleItem = inAppList.GetPromoBundleInAppDataForProductId(productID);
        if(promoBundleItem != null)
        {
            PurchasePromoBundle(promoBundleItem, product);
        }

        EventManager.Instance.TriggerEvent(new UniversalEvents.DidPurchaseInapp(productID));
    }

    /// <summary>
    /// The analytics balance is computed as current coins plus quantity before AddCoins runs, so it
    /// reports the post-purchase total: 1200 coins and a 500 bundle report coins = 1700.
    /// </summary>
    void PurchaseCoinBundle(InAppData data, Product product)
    {
        if (product != null)
        {
            RMAnalyticsHelper.OnCoinBundlePurchased(new CoinBundlePurchasedData(product) {
                coinsReceived = data.quantity,
                coins = (int)PlayerDataManager.Instance.GetCoins() + data.quantity,
                iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity(),
                rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount(),
                gameLocation = GameDataManager.Instance.shopAccessLocation,
                discounted = false
            });
        }
        
        PlayerDataManager.Instance.willSyncCoins = false;
        // Records the balance before the coins are added.
        GameManager.Instance.coinsBeforeGain = (int)PlayerDataManager.Instance.GetCoins();
        PlayerDataManager.Instance.AddCoins(data.quantity, -1f);
        this.lastCoinAmountPurchased = data.quantity;

        // Branches on isInitiallyRestoring rather than a restore argument, so a coin bundle
        // delivered through OnRestoreItemSuccess after the flag is cleared still shows the
        // thank-you frame.
        if (!isInitiallyRestoring)
		{
            RMFrameManager.Instance.ShowThankYouFrame();
        }
		else
		{
			// Posts a 0.85 update delay and the granted quantity as additionalResource, then
			// clears the stored amount.
			EventManager.Instance.TriggerEvent(new UpdateResourceEvent(0.85f, PurchaseReceiver.Instance.lastCoinAmountPurchased));
			this.lastCoinAmountPurchased = 0;
		}
    }

    /// <summary>
    /// The multiplier is activated on restores as well; an open InAppFrame is refreshed so it
    /// reflects the new state. Analytics and the thank-you frame are for new purchases only.
    /// </summary>
    void PurchaseCoinMultiplier(Product product, bool bIsRestore = false)
    {
        PlayerDataManager.Instance.ActivateCoinMultiplier();

        InAppFrame iapFrame = GameObject.FindObjectOfType<InAppFrame>();
        if (iapFrame != null)
        {
            iapFrame.Refresh();
        }

        if (!bIsRestore)
        {
            if (product != null)
            {
                RMAnalyticsHelper.OnCoinDoublerPurchased(new CoinDoublerPurchasedData(product)
                {
                    coins = (int)(PlayerDataManager.Instance.GetCoins() + PlayerDataManager.Instance.GetPigCoins()),
                    iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity(),
                    rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount(),
                    gameLocation = GameDataManager.Instance.shopAccessLocation,
                    discounted = false
                });
            }

            RMFrameManager.Instance.ShowThankYouFrame();
        }		
    }

    /// <summary>
    /// Analytics report the whole pig balance as received and coins plus pig coins as the new
    /// total, both read before any payout.
    /// </summary>
    void PurchasePiggyBank(Product product)
    {
        if (product != null)
        {
            RMAnalyticsHelper.OnPiggyBankPurchased(new PiggyBankPurchasedData(product)
            {
                coinsReceived = (int)PlayerDataManager.Instance.GetPigCoins(),
                coins = (int)(PlayerDataManager.Instance.GetCoins() + PlayerDataManager.Instance.GetPigCoins()),
                iapsPurchased = PlayerDataManager.Instance.GetInAppsBoughtQuantity(),
                rewardedAdsViewed = PlayerDataManager.Instance.GetRewardedAdsViewCount(),
                gameLocation = GameDataManager.Instance.shopAccessLocation,
                discounted = false
            });
        }

        // The open piggy bank frame's break animation pays the coins out; with none open, as for a
        // purchase delivered at startup, they are paid out here.
        PiggyBankFrame piggyBankFrame = GameObject.FindObjectOfType<PiggyBankFrame>();
        if (piggyBankFrame != null)
        {
            piggyBankFrame.AnimatePurchase();
        }
        else
        {
            // The pig balance is passed to AddCoins before ConsumePigCoins runs, and the pre-gain
            // balance is recorded first.
            GameManager.Instance.coinsBeforeGain = (int)PlayerDataManager.Instance.GetCoins();
            PlayerDataManager.Instance.AddCoins(PlayerDataManager.Instance.GetPigCoins(), 0.85f);
            PlayerDataManager.Instance.ConsumePigCoins();
        }
    }

    /// <summary>
    /// Records the purchase against the product's live set with local time, then converts each
    /// content entry into gacha rarities and opens the reward frame. This happens on restores too,
    /// since there is no restore argument.
    /// </summary>
    void PurchasePromoBundle(InAppData data, Product product)
    {
        PlayFabPromoItem promoItem = PlayFabPromoManager.Instance.availablePromoItemsDict[data.productID];
        // Recorded on its set, whose purchase limit counts it.
        RMPromoManager.Instance.PurchasePromoItem(PlayFabPromoManager.Instance.GetLiveSetIDForProduct(data.productID), data.productID, System.DateTime.Now);
        if (product != null)
        {
            RMAnalyticsHelper.OnPromoBundlePurchased(PlayerDataManager.Instance.GetSelectedCharacterKey(), null, GameDataManager.Instance.shopAccessLocation, false, product);
        }

        // "Gachapon" adds item.quantity random rarities; each named random type adds exactly one
        // (Rare_Char for "rare_random", Epic_Char for the others) whatever its quantity; unknown
        // types are ignored.
        foreach(PlayFabGameContent item in promoItem.contents)
        {
            switch (item.type)
            {
                case "Gachapon":
                    GachaManager.Instance.RandomizeRarity(item.quantity);
                    break;
                case "valentines_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "easter_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "halloween_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "thanksgiving_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "christmas_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "epic_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
                case "rare_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Rare_Char);
                    break;
                case "newyear_random":
                    GachaManager.Instance.AddRarity(GachaponRarity.Epic_Char);
                    break;
            }
        }

        // Set before the reward frame is opened.
        GameDataManager.Instance.gachaAccessLocation = GachaponPurchaseLocation.CharacterSelection;

        RMFrameManager.Instance.MinimizeCurrent(true);
        RMFrameManager.Instance.ShowGachaponOpenRewardFrame();
    }

    /// <summary>
    /// Unlocks the pack's base character, then adds each bundle skin. charList collects the skin
    /// keys and charKey ends as the last skin's characterKey. Analytics receive the product as is,
    /// null included.
    /// </summary>
    void PurchaseBundle(CharacterSkinItem skinItem, Product product, bool bIsRestore)
    {
        CharacterBundleData bundleData = characterInappList.GetCharacterBundleData(skinItem);
        PlayerDataManager.Instance.SetCharacterPurchased(bundleData.baseSkin.characterKey, true, UnlockMethod.PromoBundlePurchase);
        // Remains "default" when bundleSkins is empty.
        string charKey = "default";
        List<string> charList = new List<string>();
        foreach (CharacterSkinItem item in bundleData.bundleSkins)
        {
            PlayerDataManager.Instance.AddAccessoryKey(item.characterKey, item.skinKey,UnlockMethod.PromoBundlePurchase);
            charList.Add(item.skinKey);
            charKey = item.characterKey;
        }

        if (product != null)
        {
            // A second DidPurchaseInapp, keyed by transaction id, on top of the one PurchaseItem
            // raises with the product id.
            EventManager.Instance.TriggerEvent(new UniversalEvents.DidPurchaseInapp(product.transactionID));
        }
        if (!bIsRestore)
        {
            RMAnalyticsHelper.OnCharacterPackPurchased(charKey, charList, GameDataManager.Instance.shopAccessLocation, false, product);
            RMFrameManager.Instance.ShowThankYouFrame();
        }
    }

    /// <summary>
    /// The character is unlocked even on restores; analytics are skipped without a Product, but the
    /// thank-you frame still shows for new purchases.
    /// </summary>
    void PurchaseCharacter(CharacterSkinItem item, Product product, bool bIsRestore = false)
    {
        PlayerDataManager.Instance.SetCharacterPurchased(item.characterKey, true, UnlockMethod.SinglePurchase);

        if (product != null)
        {
            EventManager.Instance.TriggerEvent(new UniversalEvents.DidPurchaseInapp(product.transactionID));
        }

        if (!bIsRestore)
        {
            if (product != null)
            {
                RMAnalyticsHelper.OnCharacterPurchased(item.characterKey, GameDataManager.Instance.shopAccessLocation, false, product);
            }
            else
            {
                Debug.LogWarning("Character purchase is null. Skipping DeltaDNA entry. Ignore this message if on debug mode");
            }

            RMFrameManager.Instance.ShowThankYouFrame();
        }
    }

    /// <summary>
    /// Same flow as PurchaseCharacter, but only adds the skin key to its character.
    /// </summary>
    void PurchaseSkin(CharacterSkinItem item, Product product, bool bIsRestore)
    {
        PlayerDataManager.Instance.AddAccessoryKey(item.characterKey, item.skinKey, UnlockMethod.SinglePurchase);

        if (product != null)
        {
            EventManager.Instance.TriggerEvent(new UniversalEvents.DidPurchaseInapp(product.transactionID));
        }

        if (!bIsRestore)
        {
            if (product != null)
            {
                RMAnalyticsHelper.OnSkinPurchased(item.characterKey, item.skinKey, GameDataManager.Instance.shopAccessLocation, false, product);
            }
            else
            {
                Debug.LogWarning("Skin purchase is null. Skipping DeltaDNA entry. Ignore this message if on debug mode");
            }

            RMFrameManager.Instance.ShowThankYouFrame();
        }
    }

    /// <summary>
    /// Any reason not listed falls back to the unknown-failure key.
    /// </summary>
    public static string GetKeyForReason(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                return "prompts.purchase.failure.duplicatetransaction";
            case PurchaseFailureReason.ExistingPurchasePending:
                return "prompts.purchase.failure.existingpending";
            case PurchaseFailureReason.PaymentDeclined:
                return "prompts.purchase.failure.paymentdeclined";
            case PurchaseFailureReason.ProductUnavailable:
                return "prompts.purchase.failure.productunavailable";
            case PurchaseFailureReason.PurchasingUnavailable:
                return "prompts.purchase.failure.purchasingunavailable";
            case PurchaseFailureReason.SignatureInvalid:
                return "prompts.purchase.failure.invalidsignature";
            case PurchaseFailureReason.Unknown:
                return "prompts.purchase.failure.unknown";
            case PurchaseFailureReason.UserCancelled:
                return "prompts.purchase.failure.usercancelled";
        }

        return "prompts.purchase.failure.unknown";
    }

    /// <summary>
    /// Success also has its own key, which OnRestoreItemFinished computes but does not show;
    /// unlisted values fall back to the unknown key.
    /// </summary>
    public static string GetKeyForResult(ValidationResult result)
    {
        switch(result)
        {
            case ValidationResult.ConnectionError:
                return "prompts.purchase.validation.connectionerror";
            case ValidationResult.InvalidBundleID:
                return "prompts.purchase.validation.invalidbundleid";
            case ValidationResult.InvalidCurrencyCode:
                return "prompts.purchase.validation.invalidcurrency";
            case ValidationResult.InvalidOrMissingKey:
                return "prompts.purchase.validation.invalidkey";
            case ValidationResult.InvalidReceipt:
                return "prompts.purchase.validation.invalidreceipt";
            case ValidationResult.NotValidated:
                return "prompts.purchase.validation.notvalidated";
            case ValidationResult.ReceiptAlreadyUsed:
                return "prompts.purchase.validation.receiptused";
            case ValidationResult.ReceiptCancelled:
                return "prompts.purchase.validation.receiptcancelled";
            case ValidationResult.ReceiptContainsMultipleInAppItems:
                return "prompts.purchase.validation.receiptmultipleinapp";
            case ValidationResult.ReceiptDoesNotContainInAppItems:
                return "prompts.purchase.validation.receiptnoinapp";
            case ValidationResult.Success:
                return "prompts.purchase.validation.success";
            case ValidationResult.Unknown:
                return "prompts.purchase.validation.unknown";
        }

        return "prompts.purchase.validation.unknown";
    }
}
