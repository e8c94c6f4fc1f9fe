using System.Collections.Generic;

namespace Common.Fsm
{
	/// <summary>
	/// A finite state machine driven by named events. An event with no transition from the current
	/// state (nor a global one) is ignored. A transition runs the current state's exit actions,
	/// switches, then runs the new state's enter actions. Events sent while the machine runs an
	/// action (enter, update, exit) are queued and handled, in order, once that action returns.
	/// </summary>
	public class Fsm
	{
		private readonly string _name;
		private readonly Dictionary<string, FsmState> _states = new Dictionary<string, FsmState>();
		private readonly Dictionary<string, FsmState> _globalTransitions = new Dictionary<string, FsmState>();
		private readonly Queue<string> _pendingEvents = new Queue<string>();
		private FsmState _currentState;
		private bool _busy;

		public Fsm(string name)
		{
			_name = name;
		}

		public string GetName()
		{
			return _name;
		}

		public FsmState AddState(string name)
		{
			FsmState state = new FsmState(name, this);
			_states.Add(name, state);
			return state;
		}

		public FsmState GetState(string name)
		{
			return _states[name];
		}

		public FsmState GetCurrentState()
		{
			return _currentState;
		}

		/// <summary>
		/// A transition taken from any state that has no transition of its own for the event.
		/// </summary>
		public void AddGlobalTransition(string eventName, FsmState to)
		{
			_globalTransitions[eventName] = to;
		}

		/// <summary>
		/// Enters the named state (running its enter actions) without exiting the current one.
		/// </summary>
		public void Start(string stateName)
		{
			Run(() =>
			{
				_currentState = _states[stateName];
				_currentState.Enter();
			});
		}

		public void SendEvent(string eventName)
		{
			if (_busy)
			{
				_pendingEvents.Enqueue(eventName);
				return;
			}
			Run(() => HandleEvent(eventName));
		}

		public void Update()
		{
			if (_currentState != null)
			{
				Run(_currentState.Update);
			}
		}

		public void FixedUpdate()
		{
			if (_currentState != null)
			{
				Run(_currentState.FixedUpdate);
			}
		}

		private void Run(System.Action work)
		{
			if (_busy)
			{
				work();
				return;
			}
			_busy = true;
			try
			{
				work();
				while (_pendingEvents.Count > 0)
				{
					HandleEvent(_pendingEvents.Dequeue());
				}
			}
			finally
			{
				_busy = false;
				_pendingEvents.Clear();
			}
		}

		private void HandleEvent(string eventName)
		{
			if (_currentState == null)
			{
				return;
			}
			FsmState next = _currentState.GetTransition(eventName);
			if (next == null && !_globalTransitions.TryGetValue(eventName, out next))
			{
				return;
			}
			_currentState.Exit();
			_currentState = next;
			_currentState.Enter();
		}
	}
}
