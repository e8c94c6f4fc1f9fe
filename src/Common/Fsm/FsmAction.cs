namespace Common.Fsm
{
	/// <summary>
	/// Work done by a state when it is entered, each Update and FixedUpdate while current, and when
	/// it is left.
	/// </summary>
	public abstract class FsmAction
	{
		private readonly FsmState _owner;

		protected FsmAction(FsmState owner)
		{
			_owner = owner;
		}

		protected FsmState GetOwner()
		{
			return _owner;
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnFixedUpdate()
		{
		}

		public virtual void OnExit()
		{
		}
	}
}
