/*
 * ScrollRect subclass with a static registry from key to scroll rect, plus a group component that
 * locks and unlocks child scroll rects from tutorial events. UpdateLockCount disables the
 * component for a positive change and enables it otherwise. Disabling runs OnDisable, which
 * removes the scroll rect from the registry until it is enabled again. CalvoniaScrollRectGroup
 * listens for ACTIVATE_SCROLL from Awake to OnDestroy. It applies an optional "ALL" entry to every
 * cached scroll rect and then applies each keyed entry.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Lanretor.UI;
using Lanretor.Events;
using Lanretor.Util;

namespace Lanretor.UI
{
	public class CalvoniaScrollRect : UnityEngine.UI.ScrollRect
	{
		public static Dictionary<string, CalvoniaScrollRect> activeScrollList = new Dictionary<string, CalvoniaScrollRect>();

		public string scrollKey;
		public bool autoRegister = true;

		public System.Action OnClickEvent;
		public int lockCount = 0;

		protected override void OnEnable()
		{
			base.OnEnable();

			if (autoRegister == true) {
				// Despite its name, RegisterButton adds this scroll rect to activeScrollList under
				// scrollKey.
				RegisterButton();
			}
		}

		public void RegisterButton()
		{
			RegisterScrollRect(scrollKey, this);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			// Removes the entry only when it points at this scroll rect.
			if (ScrollForKey(scrollKey) == this) DeregisterScrollRect(scrollKey);
		}

		public static void RegisterScrollRect(string key, CalvoniaScrollRect scrollRect)
		{
			// The first registration wins: a later scroll rect with the same key is ignored.
			if (activeScrollList.ContainsKey(key) == false) {
				activeScrollList.Add(key, scrollRect);
			}
		}

		public static void DeregisterScrollRect(string key)
		{
			if (activeScrollList.ContainsKey(key) == true){
				activeScrollList.Remove(key);
			}
		}

		public static CalvoniaScrollRect ScrollForKey( string key )
		{
			if (activeScrollList.ContainsKey(key) == true){
				return activeScrollList[key];
			}

			return null;
		}

		public void UpdateLockCount(int difference)
		{
			if (difference > 0) {
                // Disabling runs OnDisable, which drops this scroll rect from activeScrollList.
                // Enabling it again re-registers it only when autoRegister is set.
                enabled = false;
			} else {
				enabled = true;
			}
		}
	}

    public class CalvoniaScrollRectGroup : MonoBehaviour
    {
        CalvoniaScrollRect[] scrollRects = null;

        void Awake()
        {
            scrollRects = GetComponentsInChildren<CalvoniaScrollRect>();

            var manager = SingletonBehaviour<EventManager>.Instance;
            if (manager != null)
            {
                // Subscribing in Awake keeps scroll events handled even while this group is
                // disabled.
                SingletonBehaviour<EventManager>.Instance.AddListener<Tutorial.TutorialActionEvent>(ScrollLockEvent);
            }

            var frame = GetComponent<Frame>();
            if (frame != null)
            {
                frame.OnFrameLoadAction += OnFrameLoad;
            }
        }

        protected void OnDestroy()
        {
            var frame = GetComponent<Frame>();
            if (frame != null)
            {
                frame.OnFrameLoadAction -= OnFrameLoad;
            }

            var manager = SingletonBehaviour<EventManager>.Instance;
            if (manager != null)
            {
                manager.RemoveListener<Tutorial.TutorialActionEvent>(ScrollLockEvent);
            }
        }

        void OnFrameLoad()
        {
            // The rescan covers only active children, because the includeInactive flag is not
            // passed.
            scrollRects = GetComponentsInChildren<CalvoniaScrollRect>();
        }

        /// <summary>
        /// Returns the first cached scroll rect whose scrollKey matches, or null.
        /// </summary>
        public CalvoniaScrollRect ScrollRectForKey(string key)
        {
            for (int i = 0; i < scrollRects.Length; ++i)
            {
                if(scrollRects[i].scrollKey == key)
                {
                    return scrollRects[i];
                }
            }
            return null;
        }

        public void ChangeAllButtonValues(int change)
        {
            for (int i = 0; i < scrollRects.Length; ++i)
            {
                var scroll = scrollRects[i];
                scroll.UpdateLockCount(change);
            }
        }

        public void ScrollLockEvent(Tutorial.TutorialActionEvent gameEvent)
        {
            if (gameEvent.eventKey == "ACTIVATE_SCROLL")
            {
                var table = gameEvent.table;
                // "ALL" is applied first, and the keyed loop then still runs. For example, {ALL:
                // false, list: true} disables every scroll rect and then re-enables the one keyed
                // "list".
                if (table.ContainsKey("ALL"))
                {
                    var active = (bool)table["ALL"];
                    var change = (active == true) ? -1 : 1;

                    this.ChangeAllButtonValues(change);
                }

                // Every key other than "ALL" must be a string mapped to a bool. Keys with no
                // matching scroll rect are skipped.
                foreach (var key in table.Keys)
                {
                    string keyName = (string)key;
                    if (keyName != "ALL")
                    {
                        bool active = (bool)table[key];
                        int change = (active == true) ? -1 : 1;

                        var scroll = ScrollRectForKey(keyName);
                        if (scroll != null)
                        {
                            scroll.UpdateLockCount(change);
                        }
                    }
                }
            }
        }
    }
}
