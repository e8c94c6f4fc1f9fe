/*
 * A state holds its actions and its own event transitions. Fsm drives it through the internal
 * Enter, Update, FixedUpdate and Exit, each of which calls every action in the order it was added.
 */
using System.Collections.Generic;

namespace Common.Fsm
{
	public class FsmState
	{
		private readonly string _name;
		private readonly Fsm _fsm;
		private readonly List<FsmAction> _actions = new List<FsmAction>();
		private readonly Dictionary<string, FsmState> _transitions = new Dictionary<string, FsmState>();

		public FsmState(string name, Fsm fsm)
		{
			_name = name;
			_fsm = fsm;
		}

		public string GetName()
		{
			return _name;
		}

		public void AddAction(FsmAction action)
		{
			_actions.Add(action);
		}

		public void AddTransition(string eventName, FsmState to)
		{
			// Adding the same event again replaces its target rather than throwing.
			_transitions[eventName] = to;
		}

		/// <summary>
		/// Sends the event to the machine this state belongs to.
		/// </summary>
		public void SendEvent(string eventName)
		{
			_fsm.SendEvent(eventName);
		}

		/// <summary>
		/// Null when this state has no transition for the event, which lets Fsm fall back to its
		/// global transitions.
		/// </summary>
		internal FsmState GetTransition(string eventName)
		{
			FsmState to;
			_transitions.TryGetValue(eventName, out to);
			return to;
		}

		internal void Enter()
		{
			foreach (FsmAction action in _actions)
			{
				action.OnEnter();
			}
		}

		internal void Update()
		{
			foreach (FsmAction action in _actions)
			{
				action.OnUpdate();
			}
		}

		internal void FixedUpdate()
		{
			foreach (FsmAction action in _actions)
			{
				action.OnFixedUpdate();
			}
		}

		internal void Exit()
		{
			foreach (FsmAction action in _actions)
			{
				action.OnExit();
			}
		}
	}
}
