/*
 * Button subclass that keeps a static registry from string key to button and, on each click,
 * raises a ButtonPressEvent through the EventManager singleton. OnEnable attaches the click
 * handler and, when autoRegister is set, registers the button. OnDisable detaches the handler and
 * removes the button from the registry. UpdateLockCount switches interactable on or off from the
 * sign of the change it is given.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Lanretor.UI;
using Lanretor.Events;
using Lanretor.Util;

namespace Lanretor.UI
{
	public class CalvoniaButton : UnityEngine.UI.Button
	{
		public static Dictionary<string, CalvoniaButton> activeButtonList = new Dictionary<string, CalvoniaButton>();

		public bool playSFX;
		public string sfxKey;
		public string buttonKey;
		public bool autoRegister = true;

		public System.Action OnClickEvent;
		public int lockCount = 0;

		protected override void OnEnable()
		{
			base.OnEnable();

			onClick.AddListener(OnButtonClick);

			if (autoRegister == true) {
				RegisterButton();
			}
		}

		public void RegisterButton()
		{
			RegisterButton(buttonKey, this);
		}

		protected override void OnDisable()
        {
            base.OnDisable();
            
			onClick.RemoveListener(OnButtonClick);
			// Removes the entry only when it points at this button, so disabling a second button
			// with the same key leaves the registered one in place.
			if (ButtonForKey(buttonKey) == this) DeregisterButton(buttonKey);
		}

		protected void OnButtonClick()
		{
			if (playSFX) {}

			if (SingletonBehaviour<EventManager>.Instance != null) 
			{ 
				// The event name is "did_press_" plus the key, so a button keyed "play" raises
				// "did_press_play".
				SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ButtonPressEvent("did_press_"+buttonKey)); 
			}
		}

		public static void RegisterButton(string key, CalvoniaButton button)
		{
			// The first registration wins: a later button with the same key is ignored and is not
			// stored.
			if (activeButtonList.ContainsKey(key) == false) {
				activeButtonList.Add(key, button);
			}
		}

		public static void DeregisterButton(string key)
		{
			if (activeButtonList.ContainsKey(key) == true){
				activeButtonList.Remove(key);
			}
		}

		public static CalvoniaButton ButtonForKey(string key)
		{
			if (activeButtonList.ContainsKey(key) == true){
				return activeButtonList[key];
			}

			return null;
		}

		public void UpdateLockCount(int difference)
		{
			// Only the sign matters: for example, +1 makes the button non-interactable, while 0 or
			// -1 makes it interactable again.
			if (difference > 0) {
				interactable = false;
			} else {
				interactable = true;
			}
		}
	}
}
