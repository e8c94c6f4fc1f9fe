/*
 * Wraps up to four callbacks as an action, each receiving the state it was built for.
 */
namespace Common.Fsm
{
	/// <summary>
	/// An action made of delegates; any of them may be null.
	/// </summary>
	public class FsmDelegateAction : FsmAction
	{
		private readonly FsmActionRoutine _onEnter;
		private readonly FsmActionRoutine _onUpdate;
		private readonly FsmActionRoutine _onExit;
		private readonly FsmActionRoutine _onFixedUpdate;

		/// <summary>
		/// Only onEnter has no default, but it too may be null; a null routine makes that step a
		/// no-op.
		/// </summary>
		public FsmDelegateAction(FsmState owner, FsmActionRoutine onEnter, FsmActionRoutine onUpdate = null, FsmActionRoutine onExit = null, FsmActionRoutine onFixedUpdate = null)
			: base(owner)
		{
			_onEnter = onEnter;
			_onUpdate = onUpdate;
			_onExit = onExit;
			_onFixedUpdate = onFixedUpdate;
		}

		public override void OnEnter()
		{
			_onEnter?.Invoke(GetOwner());
		}

		public override void OnUpdate()
		{
			_onUpdate?.Invoke(GetOwner());
		}

		public override void OnFixedUpdate()
		{
			_onFixedUpdate?.Invoke(GetOwner());
		}

		public override void OnExit()
		{
			_onExit?.Invoke(GetOwner());
		}
	}
}
