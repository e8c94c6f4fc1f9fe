/*
 * Caches its child CalvoniaButtons, including inactive ones, and rescans them whenever an attached
 * Frame reports a load. It turns tutorial events into +1 or -1 changes, where true means active
 * and maps to -1. Each change goes to CalvoniaButton.UpdateLockCount. ACTIVATE_ALL_BUTTONS is
 * subscribed from Awake to OnDestroy. ACTIVATE_BUTTONS is subscribed only between OnEnable and
 * OnDisable. Its table maps button keys to bools and may hold a "duration" entry that delays the
 * whole table.
 */
using UnityEngine;
using System.Collections;
using Lanretor.UI;
using Lanretor.Events;
using Lanretor.Util;

using Tutorial;

namespace Lanretor.UI
{
    /// <summary>
    /// Collects child CalvoniaButtons and applies tutorial lock and unlock events to them.
    /// </summary>
    public class CalvoniaButtonGroup : MonoBehaviour
    {
        CalvoniaButton[] buttons;

        void Awake()
        {
            // The true flag includes inactive children, so buttons on hidden objects still receive
            // lock changes.
            buttons = GetComponentsInChildren<CalvoniaButton>(true);

            var frame = GetComponent<Frame>();
            if (frame != null)
            {
                // Each Frame load rescans the children so the cached array follows the current
                // hierarchy.
                frame.OnFrameLoadAction += OnFrameLoad;
            }

            var eventManager = SingletonBehaviour<EventManager>.Instance;
            if (eventManager != null)
            {
                // Subscribing in Awake means ACTIVATE_ALL_BUTTONS is handled even while this
                // component is disabled.
                SingletonBehaviour<EventManager>.Instance.AddListener<TutorialActionEvent>(ButtonAllEvent);
            }
        }

        private void OnDestroy()
        {
            var frame = GetComponent<Frame>();
            if (frame != null)
            {
                frame.OnFrameLoadAction -= OnFrameLoad;
            }

            var eventManager = SingletonBehaviour<EventManager>.Instance;
            if (eventManager != null)
            {
                SingletonBehaviour<EventManager>.Instance.RemoveListener<TutorialActionEvent>(ButtonAllEvent);
            }
        }

        void OnEnable()
        {
            var manager = SingletonBehaviour<EventManager>.Instance;
            if (manager != null)
            {
                // ACTIVATE_BUTTONS is handled only while this component is enabled.
                SingletonBehaviour<EventManager>.Instance.AddListener<TutorialActionEvent>(ButtonLockEvent);
            }
        }

        void OnDisable()
        {
            var manager = SingletonBehaviour<EventManager>.Instance;
            if (manager != null)
            {
                SingletonBehaviour<EventManager>.Instance.RemoveListener<TutorialActionEvent>(ButtonLockEvent);
            }
        }

        void OnFrameLoad()
        {
            buttons = GetComponentsInChildren<CalvoniaButton>(true);
        }

        /// <summary>
        /// Searches only this group's cached array, not the static registry, and returns the first
        /// button whose buttonKey matches, or null. Entries that compare null are skipped.
        /// </summary>
        public CalvoniaButton ButtonForKey(string key)
        {
            for (int i = 0; i < buttons.Length; ++i)
            {
                if (buttons[i] != null && buttons[i].buttonKey == key)
                {
                    return buttons[i];
                }
            }
            return null;
        }

        public void ChangeAllButtonValues(int change)
        {
            for (int i = 0; i < buttons.Length; ++i)
            {
                var button = buttons[i];
                if (button != null)
                {
                    button.UpdateLockCount(change);
                }
            }
        }

        public void ButtonAllEvent(TutorialActionEvent gameEvent)
        {
            // The "isActive" entry must be a boxed bool: true sends -1 to every button and false
            // sends +1.
            if (gameEvent.eventKey == "ACTIVATE_ALL_BUTTONS" && gameEvent.table.ContainsKey("isActive"))
            {
                var active = (bool)gameEvent.table["isActive"];
                var change = (active == true) ? -1 : 1;
                this.ChangeAllButtonValues(change);
            }
        }

        public void ButtonLockEvent(TutorialActionEvent gameEvent)
        {
            if (gameEvent.eventKey == "ACTIVATE_BUTTONS")
            {
                var table = gameEvent.table;

                // The "duration" entry must be a boxed float such as 1.5f, or the cast throws.
                // With it, the whole table is applied after that delay; without it, the table is
                // applied at once.
                if (table.ContainsKey("duration"))
                {
                    var duration = (float)table["duration"];
                    StartCoroutine(SetKeysAfterPause(duration, table));
                }
                else
                {
                    ProcessTable(table);
                }
            }
        }

        void ProcessTable(Hashtable table)
        {
            foreach (var key in table.Keys)
            {
                string keyName = (string)key;
                // "ALL" and "duration" are control entries rather than button keys. Every other
                // key must be a string mapped to a bool: for example, {"play": false} sends +1 to
                // the button keyed "play", which makes it non-interactable.
                if (keyName != "ALL" && keyName != "duration")
                {
                    bool active = (bool)table[key];
                    int change = (active == true) ? -1 : 1;

                    var button = ButtonForKey(keyName);
                    if (button != null)
                    {
                        button.UpdateLockCount(change);
                    }
                }
            }
        }

        IEnumerator SetKeysAfterPause(float duration, Hashtable table)
        {
            // The realtime wait ignores Time.timeScale, so the delay still runs out while the game
            // is paused.
            yield return new WaitForSecondsRealtime(duration);
            ProcessTable(table);
        }
    }
}
