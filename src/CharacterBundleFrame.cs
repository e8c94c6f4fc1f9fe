/*
 * Shows two purchase offers side by side: a single skin on the left and a bundle on the right.
 * Each card comes from a prefab chosen by skin key, is parented to spawnRoot and is wired to its
 * own buy handler. Titles, images and prices come from the in-app character list and the
 * PurchaseManager, and the bundle card also shows the sum of its skins' separate prices. Either
 * button closes the frame and starts a purchase for its stored product ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Lanretor.Util;
using Lanretor.Monetization;
using Lanretor.Formats;
using Characters;
using Lanretor.Animation;

public class CharacterBundleFrame : ScalingFrame
{
    [SerializeField]
    private Lanretor.UI.CharacterInappList characterList;
    [SerializeField]
    private CharacterList characters;
    public Transform spawnRoot;

    public GameObject singleObject;
    public GameObject bundleObject;

    private string productIDLeft;
    private string productIDRight;
    private string characterKey;

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public void LoadCharacter(CharacterSkinItem left, CharacterSkinItem right)
    {
        // Product IDs and characterKey are only set here, so LoadCharacter must run before either
        // button is pressed. The left skin's key is the one reported when the offer is declined.
        characterKey = left.characterKey;
        GameObject leftObject = InstanceOf(left);
        CharacterBundleFrameItem leftFrame = leftObject.GetComponent<CharacterBundleFrameItem>();
        productIDLeft = characterList.GetProductIDForCharacterSkin(left);
        Lanretor.UI.CharacterInAppData inAppData = characterList.GetCharacterInappData(left);
        leftObject.transform.SetParent(spawnRoot);
        leftObject.transform.localScale = Vector3.one;
        leftObject.transform.localPosition = Vector3.one;
        leftObject.GetComponent<Lanretor.UI.CalvoniaButton>().onClick.AddListener(LeftClick);
        leftFrame.SetValue(Localizer.GetText(Localizer.GetCharacterTitleKey(inAppData.characterSkin.characterKey + "." + inAppData.characterSkin.skinKey)), "Buy now", SingletonBehaviour<Lanretor.Monetization.PurchaseManager>.Instance.GetPriceForProductId(productIDLeft));
        leftFrame.SetImage(inAppData.image);

        GameObject rightObject = InstanceOf(right);
        CharacterBundleFrameItem rightFrame = rightObject.GetComponent<CharacterBundleFrameItem>();
        productIDRight = characterList.GetProductIDForCharacterSkin(right);
        inAppData = characterList.GetCharacterInappData(right);
        rightObject.transform.SetParent(spawnRoot);
        rightObject.transform.localScale = Vector3.one;
        rightObject.transform.localPosition = Vector3.one;
        rightObject.GetComponent<Lanretor.UI.CalvoniaButton>().onClick.AddListener(RightClick);
        Lanretor.UI.CharacterBundleData bundleData = characterList.GetCharacterBundleData(right);
        List<CharacterSkinItem> skinItems = new List<CharacterSkinItem>();
        // All value bits are zero with scale 1, so the running total starts at 0.0.
        decimal totalDecimalValue = new decimal(0, 0, 0, false, 1);
        // The currency comes from the bundle product, so the summed total is formatted in the same
        // currency as the bundle price.
        string currencyCode = SingletonBehaviour<PurchaseManager>.Instance.GetCurrencyCodeForProductId(productIDRight);
        // Without bundle data the skin list stays empty and the total stays 0.0.
        if (bundleData != null)
        {
            foreach (CharacterSkinItem i in bundleData.bundleSkins)
            {
                skinItems.Add(i);
                string newProductId = characterList.GetProductIDForCharacterSkin(i);
                totalDecimalValue += SingletonBehaviour<PurchaseManager>.Instance.GetDecimalPriceForProductId(newProductId);
            }
        }
        CharacterData data = characters.CharacterDataForKey(right.characterKey);
        // The title uses the character's default-skin title. The top text gets the summed separate
        // prices, and the price text gets the bundle's own price.
        rightFrame.SetValue(Localizer.GetText(Localizer.GetCharacterTitleKey(data.key + ".default")), totalDecimalValue.FormatCurrency(currencyCode), SingletonBehaviour<PurchaseManager>.Instance.GetPriceForProductId(productIDRight));
        rightFrame.SetImage(inAppData.image);
        rightFrame.LoadCharacters(data, skinItems);
    }

    public void LeftClick()
    {
        Debug.Log("LEFT CLICK " + productIDLeft);
        TryBuy(productIDLeft);
    }

    public void RightClick()
    {
        Debug.Log("RIGHT CLICK " + productIDRight);
        TryBuy(productIDRight);
    }

    private GameObject InstanceOf(CharacterSkinItem key)
    {
        // Skin key "bundle" selects the bundle card prefab; any other key selects the single card.
        if (key.skinKey.Equals("bundle"))
        {
            return Instantiate(bundleObject);
        } 
        else
        {
            return Instantiate(singleObject);
        }
    }

    public void TryBuy(string productID)
    {
        // Calls the base close directly to skip the override's trial-declined analytics, because
        // buying is not a decline.
        base.DidPressBack();
        SingletonBehaviour<PurchaseReceiver>.Instance.isInitiallyRestoring = false;
        SingletonBehaviour<Lanretor.Monetization.PurchaseManager>.Instance.Purchase(productID);
    }

    public override void DidPressBack()
    {
        // Every ordinary close, including Android back, reports the offer as declined for
        // characterKey.
        RMAnalyticsHelper.OnTrialPurchaseDeclined(this.characterKey);
        base.DidPressBack();
    }
}
