using System;
using System.Collections.Generic;
using Lanretor.Util;

namespace Lanretor.Events
{
	public delegate void EventDelegate<T>(T e) where T : GameEvent;

	/// <summary>
	/// Synchronous event hub. TriggerEvent calls the listeners registered for the event's runtime
	/// type, in the order they were added. A listener removed during a dispatch is not called after
	/// its removal; one added during a dispatch is first called on the next.
	/// </summary>
	public class EventManager : SingletonBehaviour<EventManager>
	{
		private class Listener
		{
			public Delegate key;
			public Action<GameEvent> call;
		}

		private readonly Dictionary<Type, List<Listener>> _listeners = new Dictionary<Type, List<Listener>>();

		/// <summary>
		/// Adding the same delegate twice registers it once.
		/// </summary>
		public void AddListener<T>(EventDelegate<T> listener) where T : GameEvent
		{
			List<Listener> list;
			if (!_listeners.TryGetValue(typeof(T), out list))
			{
				list = new List<Listener>();
				_listeners.Add(typeof(T), list);
			}
			if (list.FindIndex(l => l.key.Equals(listener)) < 0)
			{
				list.Add(new Listener { key = listener, call = e => listener((T)e) });
			}
		}

		public void RemoveListener<T>(EventDelegate<T> listener) where T : GameEvent
		{
			List<Listener> list;
			if (_listeners.TryGetValue(typeof(T), out list))
			{
				list.RemoveAll(l => l.key.Equals(listener));
			}
		}

		public void TriggerEvent(GameEvent e)
		{
			List<Listener> list;
			if (!_listeners.TryGetValue(e.GetType(), out list))
			{
				return;
			}
			foreach (Listener listener in list.ToArray())
			{
				if (list.Contains(listener))
				{
					listener.call(e);
				}
			}
		}
	}
}
