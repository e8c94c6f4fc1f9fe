/*
 * Turns EnhancedScroller snapping off while a pointer is held on this object and back on when it
 * is released. Setting isEnabled to false leaves snapping untouched.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuSnapController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

	public EnhancedScroller scroller;
	public bool isEnabled = true;

	public void OnPointerDown(PointerEventData eventData)
	{
		if (isEnabled) {
			scroller.snapping = false;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (isEnabled) {
			scroller.snapping = true;
		}	
	}
}
