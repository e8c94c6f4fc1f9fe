/*
 * Fills one offer card with title, top and price text and an image. For bundle cards it also
 * places a row of character models in each bundled skin, spread along the line between the left
 * and right markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Lanretor.Util;
using Characters;
using Lanretor.Animation;

public class CharacterBundleFrameItem : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text topText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Image imageField;
    [SerializeField]
    private RectTransform left;
    [SerializeField]
    private RectTransform right;
    [SerializeField]
    private RectTransform itemRoot;
    [SerializeField]
    private RarityList rarityList;

    public void SetImage(Sprite sprite)
    {
        imageField.sprite = sprite;
    }
    public void SetValue(string titleValue, string topValue, string priceValue)
    {
        titleText.text = titleValue;
        // topText and priceText may be left unassigned on a card prefab, and then they are
        // skipped.
        if (topText != null)
        {
            topText.text = topValue;
        }
        if (priceText != null)
        {
            priceText.text = priceValue;
        }
    }

    public void LoadCharacters(CharacterData data, List<CharacterSkinItem> skins)
    {
        // The step is (right - left) / skins.Count, and the first model sits one step past left.
        // For example, markers at x 0 and x 300 with three skins give 100, 200 and 300. Default
        // skins are skipped but still count toward the step, which leaves their slots empty.
        Vector3 init = left.transform.position;
        Vector3 end = right.transform.position;
        float yOff = end.y - init.y;
        Vector3 vecOff = end - init;
        Vector3 vecOffNormalized = vecOff.normalized;
        // The direction is turned 90 degrees; every second placed model is offset along it by the
        // markers' vertical gap yOff. Markers at the same height give yOff 0 and a straight row.
        vecOffNormalized = new Vector3(-vecOffNormalized.y, vecOffNormalized.x, 0);
        vecOff /= skins.Count;
        init += vecOff;
        int ix = 0;
        foreach (CharacterSkinItem i in skins)
        {
            if (i.skinKey == "default")
            {
                continue;
            }
            GameObject s = CreateObject(data.shopPrefab, data.ShopSkinForKey(i.skinKey));
            s.transform.SetParent(itemRoot);
            s.transform.localPosition = Vector3.zero;
            // ix counts only placed models, so the alternating offset ignores skipped default
            // skins.
            Vector3 shift = ix++ % 2 == 0 ? Vector3.zero : vecOffNormalized * yOff;
            s.transform.position = init - shift;
            init += vecOff;
            s.transform.localScale = Vector3.one * 75f;
            s.transform.rotation = CharacterData.RotationForCharacterDirection(data.facingDirection);
        }
    }

    /// <summary>
    /// The prefab must carry a CharacterSkinPlacer. The skin is applied to it and its tint set to
    /// 0.
    /// </summary>
    public GameObject CreateObject(GameObject prefab, CharacterSkin skindata)
    {
        GameObject instance = Instantiate(prefab);
        CharacterSkinPlacer skinPlacer = instance.GetComponent<CharacterSkinPlacer>();
        skinPlacer.PlaceCharacterSkin(skindata);
        skinPlacer.SetTint(0);
        return instance;
    }
}
