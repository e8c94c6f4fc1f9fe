/*
 * Lists a character's upgrades. Refresh instantiates one RivrUpgradeItem per entry of
 * rivrUpgradeList, each keyed and leveled from save data, with this frame as its delegate. A
 * purchase comes back through DidSelectItem, which records progress for the key and then refreshes
 * every item's buy highlight.
 */
using System.Collections.Generic;
using Lanretor;
using Lanretor.Util;
using NorriZo;
using NorriZo.Util;
using UnityEngine;
using UnityEngine.UI;

public class RivrUpgradeFrame : ScalingFrame, IRivrUpgradeSelect
{
    public string characterKey = "default";

    // Data
    public RivrUpgradeList rivrUpgradeList;

    // Prefabs
    public GameObject rivrUpgradeItemPrefab;

    // Containers
    public Image portraitImage;
    public Transform container;

    private List<RivrUpgradeItem> _upgradeItems;

    void Start()
    {

    }

    public override void DidPressAndroidBack()
    {
        // Back only acts while this frame is focused.
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public void Refresh()
    {
        RivrData rivrData = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic[characterKey];
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterKey);

        portraitImage.sprite = characterData.portrait;

        // The list is reused across refreshes and holds only the items built by the latest call.
        if (_upgradeItems != null)
        {
            _upgradeItems.Clear();
        } 
        else
        {
            _upgradeItems = new List<RivrUpgradeItem>();
        }
        
        foreach (RivrUpgradeData rivrUpgradeData in rivrUpgradeList.GetRivrUpgradeList())
        {
            GameObject upgradeItem = Instantiate(rivrUpgradeItemPrefab, container);

            RivrUpgradeItem rivrUpgradeItem = upgradeItem.GetComponent<RivrUpgradeItem>();
            // The upgrade key doubles as the button key, which RefreshAllUpgradeItems later
            // matches against the purchased key.
            rivrUpgradeItem.buyButton.buttonKey = rivrUpgradeData.upgradeKey;
            rivrUpgradeItem.buyButton.RegisterButton();
            rivrUpgradeItem.SetData(rivrUpgradeData);
            rivrUpgradeItem.SetLevel(rivrData.U.GetUpgradesValueForKey(rivrUpgradeData.upgradeKey));
            rivrUpgradeItem.characterKey = characterKey;
            rivrUpgradeItem.itemDelegate = this;
            rivrUpgradeItem.RefreshForCurrentLevel();

            _upgradeItems.Add(rivrUpgradeItem);
        }

        DidLoadFrameDelayed();
    }

    public void DidSelectItem(string upgradeKey)
    {
        // Each of the five known keys adds 1 to its own progress in the data manager; any other
        // key records nothing but still refreshes the items.
        if (upgradeKey == "thm")
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddThemeProgressForKey(characterKey, 1);
        }
        else if (upgradeKey == "cmr")
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddCameraProgressForKey(characterKey, 1);
        } 
        else if (upgradeKey == "stk")
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddStickersProgressForKey(characterKey, 1);
        }
        else if (upgradeKey == "wrt")
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddWritersProgressForKey(characterKey, 1);
        }
        else if (upgradeKey == "act")
        {
            SingletonBehaviour<RivrDataManager>.Instance.AddAccountProgressForKey(characterKey, 1);
        }
        RefreshAllUpgradeItems(upgradeKey);
    }

    private void RefreshAllUpgradeItems(string purchasedKey = "")
    {
        if (_upgradeItems == null) return;

        foreach(var upgradeItem in _upgradeItems)
        {
            // The purchased item checks its next level's price and the others their current one;
            // with an empty key, as on focus, every item takes the next-level branch.
            if (!string.IsNullOrEmpty(purchasedKey) && upgradeItem.buyButton.buttonKey != purchasedKey)
            {
                upgradeItem.RefreshForCurrentLevel(); 
            }
            else
            {
                upgradeItem.RefreshForNextLevel();
            }
        }
    }

    public override void DidFocus()
    {
        base.DidFocus();
        RefreshAllUpgradeItems();
    }
}
