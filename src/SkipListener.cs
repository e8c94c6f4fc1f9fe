/*
 * While enabled, listens for tutorial condition events and fires the animator's skip trigger on
 * did_tap_next, which TutorialManager broadcasts when a tap cuts short a timed tap period.
 */
using UnityEngine;
using Lanretor.Events;
using Lanretor.Util;

public class SkipListener : MonoBehaviour
{
	
	[SerializeField]
	private Animator animator;

	private void OnEnable()
	{
		SingletonBehaviour<EventManager>.Instance.AddListener<Tutorial.TutorialConditionEvent>(DidReceiveTutorialCondition);
	}
	private void OnDisable()
	{
		var eventManager = SingletonBehaviour<EventManager>.Instance;
		if(eventManager!= null)
		{
			SingletonBehaviour<EventManager>.Instance.RemoveListener<Tutorial.TutorialConditionEvent>(DidReceiveTutorialCondition);
		}
	}

	private void DidReceiveTutorialCondition(Tutorial.TutorialConditionEvent eventData)
	{
		if(eventData.eventKey == "did_tap_next")
		{
			animator.SetTrigger("skip");
		}
	}
}
