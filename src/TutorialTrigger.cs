/*
 * Fires onTriggerEvent only the first time a living Boat enters the collider, after which
 * canTrigger stays false; ExitTrigger raises onExitEvent whenever it is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialTrigger : MonoBehaviour
{
	public UnityEvent onTriggerEvent;
	public UnityEvent onExitEvent;

	public bool canTrigger = true;
	
	protected virtual void OnTriggerEnter(Collider other)
	{
		var boat = other.GetComponent<Boat>();
		if(boat && boat.isAlive && canTrigger)
		{
			DidTrigger(other);
		}
	}

	protected virtual void DidTrigger(Collider other)
	{
		canTrigger = false;
		if(onTriggerEvent != null)
		{
			onTriggerEvent.Invoke();
		}
	}

	public void ExitTrigger()
	{
		if(onExitEvent != null)
		{
			onExitEvent.Invoke();
		}
	}
}
