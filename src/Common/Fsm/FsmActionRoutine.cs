/*
 * Signature of each FsmDelegateAction callback, given the owning state.
 */
namespace Common.Fsm
{
	public delegate void FsmActionRoutine(FsmState owner);
}
