/*
 * Component keyed by itemKey that registers itself in a static registry while enabled and leaves
 * it when disabled, following the same pattern as the button registry. CalvoniaItemGroup keeps its
 * own cached array of child items and rescans it on each Frame load. Lookups then either use the
 * global registry through ItemForKey or search only the group's children.
 */
using UnityEngine;
using System.Collections.Generic;

using Lanretor.UI;
using Lanretor.Events;
using Lanretor.Util;

public class CalvoniaItem : MonoBehaviour
{
    public static Dictionary<string, CalvoniaItem> activeItemList = new Dictionary<string, CalvoniaItem>();

    public string itemKey;
    public bool autoRegister = true;

    protected virtual void OnEnable()
    {
        if (autoRegister == true)
        {
            RegisterButton();
        }        
    }

    protected virtual void OnDisable()
    {
        //If we are looking at an asset, the script won't have a gameObject... Good times...
        if (itemKey != null && itemKey.Length > 0)
        {
            DeregisterButton();
        } 
    }

    public void RegisterButton()
    {
        RegisterButton(itemKey, this);

        FlushEmpty();
    }

    public void DeregisterButton()
    {
        // Removes the entry only when it points at this item, so a duplicate-key item never evicts
        // the registered one.
        if (ItemForKey(itemKey) == this) DeregisterButton(itemKey);
    }

    public static void FlushEmpty()
    {
        List<string> destroyedKeys = new List<string>();
    }

	public static void RegisterButton(string key, CalvoniaItem item)
	{
		// The first registration wins: a later item with the same key is not stored.
		if (activeItemList.ContainsKey(key) == false) {
			activeItemList.Add(key, item);
		}
	}

    public static void DeregisterButton(string key)
    {
        if (activeItemList.ContainsKey(key) == true){
            activeItemList.Remove(key);
        }
    }

    public static CalvoniaItem ItemForKey(string key)
    {
        if (activeItemList.ContainsKey(key) == true){
            return activeItemList[key];
        }

        return null;
    }

}



namespace Lanretor.UI
{
    public class CalvoniaItemGroup : MonoBehaviour
    {
        CalvoniaItem[] items;

        void Awake()
        {
            // Without the includeInactive flag, items on inactive objects are left out, unlike in
            // CalvoniaButtonGroup.
            items = GetComponentsInChildren<CalvoniaItem>();
            var frame = GetComponent<Frame>();

            if (frame != null)
            {
                frame.OnFrameLoadAction += OnFrameLoad;
            }
        }

        void OnDestroy()
        {
            var frame = GetComponent<Frame>();
            if (frame != null)
            {
                frame.OnFrameLoadAction -= OnFrameLoad;
            }
        }

        void OnFrameLoad()
        {
            items = GetComponentsInChildren<CalvoniaItem>();
        }

        /// <summary>
        /// Returns the first cached item whose itemKey matches, skipping entries that compare null.
        /// It returns null when nothing matches.
        /// </summary>
        public CalvoniaItem ItemForKey(string key)
        {
            for (int i = 0; i < items.Length; ++i)
            {
                if(items[i] != null && items[i].itemKey == key)
                {
                    return items[i];
                }
            }
            return null;
        }
    }
}
