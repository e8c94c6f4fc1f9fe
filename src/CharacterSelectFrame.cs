/*
 * Keeps a current character index into the CharacterList array and that character's skin keys.
 * Every change goes through ShowCharacter, which recomputes ownership, selection and the store
 * product and sets the buttons from them. Start picks the opening character, and the arrow
 * handlers wrap the indexes around. DidPressSelect saves the choice to PlayerDataManager, raises a
 * CharacterReloadEvent and redraws. The gachapon, stats and Android back handlers lead to other
 * frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Characters;
using Lanretor.Events;
using Lanretor.Monetization;
using Lanretor.Util;

/// <summary>
/// Browses the characters and their skins. An owned skin can be selected (the boat reloads with
/// it); one that is sold goes to the store.
/// </summary>
public class CharacterSelectFrame : ScalingFrame
{
    [SerializeField] private Text nameText;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject selectButton;
    [SerializeField] private GameObject selectedObject;
    [SerializeField] private GameObject buyButton;

    /// <summary>
    /// These fields describe the row on screen and are kept in step by ShowCharacter.
    /// </summary>
    private CharacterData[] characters;
    private int characterIndex;
    private List<string> skinKeys;
    private int skinIndex;
    private string productID;

    void Start()
    {
        characters = GameDataManager.Instance.CharacterList.GetAll();
        GameManager gameManager = SingletonBehaviour<GameManager>.Instance;
        // A redirect (e.g. from Rivr's buy prompt) opens on its character; otherwise the selected one.
        string key = gameManager.currentStoreCharacter != "default" ? gameManager.currentStoreCharacter : SingletonBehaviour<PlayerDataManager>.Instance.GetSelectedCharacterKey();
        // The redirect key is reset to "default" once read, so the next opening shows the selected
        // character again.
        gameManager.currentStoreCharacter = "default";
        // A negative index is clamped to 0, so the first character is shown instead.
        characterIndex = Mathf.Max(0, GameDataManager.Instance.CharacterList.IndexForCharacter(key));
        ShowCharacter(characterIndex, 0);
    }

    public override void DidFocus()
    {
        base.DidFocus();
        // Redrawing on focus picks up ownership or selection changed while another frame was on
        // top.
        ShowCharacter(characterIndex, skinIndex);
    }

    /// <summary>
    /// The skin index must be within the character's skins; a character with no skins throws at
    /// skinKeys[skin].
    /// </summary>
    void ShowCharacter(int character, int skin)
    {
        PlayerDataManager player = SingletonBehaviour<PlayerDataManager>.Instance;
        CharacterData data = characters[character];
        characterIndex = character;
        skinKeys = data.skins.Select(s => s.key).ToList();
        skinIndex = skin;
        string skinKey = skinKeys[skin];

        bool owned = player.CharacterSkinUnlocked(data.key, skinKey);
        // The row counts as selected only when this character is selected and its equipped skin is
        // this one. An owned but unequipped skin shows the select button.
        bool selected = player.GetSelectedCharacterKey() == data.key && player.GetEquippedAccessoryForCharacterKey(data.key) == skinKey;
        productID = PurchaseReceiver.Instance.characterInappList.GetProductIDForCharacterSkin(new CharacterSkinItem { characterKey = data.key, skinKey = skinKey });

        nameText.text = Localizer.GetText(Localizer.GetCharacterTitleKey(data.key + "." + skinKey));
        // Owned and not selected shows select; selected shows the marker; unowned with a product
        // shows buy. Unowned with no product shows none of the three.
        selectButton.SetActive(owned && !selected);
        selectedObject.SetActive(selected);
        buyButton.SetActive(!owned && productID != null);
        priceText.text = productID != null ? SingletonBehaviour<PurchaseManager>.Instance.GetPriceForProductId(productID) : string.Empty;
    }

    public void DidPressNextCharacter()
    {
        // A new character always opens on skin 0. With 5 characters, index 4 wraps to 0.
        ShowCharacter((characterIndex + 1) % characters.Length, 0);
    }

    public void DidPressPreviousCharacter()
    {
        // Length - 1 is added before the modulo to keep the result non-negative. Index 0 of 5
        // gives (0 + 4) % 5 = 4, where -1 % 5 would be -1.
        ShowCharacter((characterIndex + characters.Length - 1) % characters.Length, 0);
    }

    public void DidPressNextSkin()
    {
        ShowCharacter(characterIndex, (skinIndex + 1) % skinKeys.Count);
    }

    public void DidPressPreviousSkin()
    {
        ShowCharacter(characterIndex, (skinIndex + skinKeys.Count - 1) % skinKeys.Count);
    }

    public void DidPressSelect()
    {
        PlayerDataManager player = SingletonBehaviour<PlayerDataManager>.Instance;
        string key = characters[characterIndex].key;
        player.SetSelectedCharacterKey(key);
        player.SetEquippedAccessoryForCharacterKey(key, skinKeys[skinIndex]);
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.CharacterReloadEvent());
        // Redrawing after the save swaps the select button for the selected marker.
        ShowCharacter(characterIndex, skinIndex);
    }

    public void DidPressBuy()
    {
        PurchaseReceiver.Instance.isInitiallyRestoring = false;
        SingletonBehaviour<PurchaseManager>.Instance.Purchase(productID);
    }

    public void DidPressGachapon()
    {
        // The access location is recorded before the gachapon frame opens.
        GameDataManager.Instance.gachaAccessLocation = GachaponPurchaseLocation.CharacterSelection;
        RMFrameManager.Instance.ShowGachaponFrame();
    }

    public void DidPressStats()
    {
        RMFrameManager.Instance.ShowCharacterStats(characters[characterIndex]);
    }

    public override void DidPressAndroidBack()
    {
        // While another frame has focus, the back key does nothing here.
        if (isFocused)
        {
            DidPressBack();
        }
    }
}
