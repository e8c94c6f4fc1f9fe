/*
 * Exposes inspector-assignable events for touch begin, end and drag plus a jump press;
 * TVTouchEvent makes UnityEvent<Touch> serializable.
 */
using UnityEngine;
using UnityEngine.Events;


public class TvOSDragControl : MonoBehaviour 
{

	public TVTouchEvent DidBeginTouch;
	public TVTouchEvent DidEndTouch;
	public TVTouchEvent DidMoveDrag;

	public UnityEvent DidPressJump;

	public bool hasTouches;

}

#region UnityEvents

[System.Serializable]
public class TVTouchEvent : UnityEvent<Touch>
{ }

#endregion
