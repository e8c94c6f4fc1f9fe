/*
 * Converts touch callbacks into normalized positions and rebroadcasts them through its events. In
 * play mode, touch pixels are divided by anchors, so (960, 540) with the default 1920x1080 gives
 * (0.5, 0.5). Outside play mode, the mouse position divided by the screen size is used instead and
 * the touch is ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class TvOSRowControl : MonoBehaviour 
{
	/// <summary>
	/// Reference resolution the touch coordinates are divided by; touches beyond these bounds give
	/// values above 1, because nothing clamps them.
	/// </summary>
	public Vector2 anchors = new Vector2(1920,1080);

	public DragMovedEvent dragMoved;
	public TouchEndEvent touchEnded;
	public TouchBeginEvent touchBegan;
	public TouchButtonPressEvent buttonPress;
	
	public void DidMoveDrag(Touch touch)
	{
		if(dragMoved != null)
		{
			Vector2 newPosition = Vector2.zero;
			if(Application.isPlaying)
			{
				newPosition = touch.position;
				newPosition.x /= anchors.x;
				newPosition.y /= anchors.y;	
			}
			else
			{
				newPosition = Input.mousePosition;
				newPosition.x /= Screen.width;
				newPosition.y /= Screen.height;		
			}
			dragMoved.Invoke(newPosition);
		}
	}
	public void DidBeginTouch(Touch touch)
	{
		if(touchBegan != null)
		{
			Vector2 newPosition = Vector2.zero;
			if(Application.isPlaying)
			{
				newPosition = touch.position;
				newPosition.x /= anchors.x;
				newPosition.y /= anchors.y;	
			}
			else
			{
				newPosition = Input.mousePosition;
				newPosition.x /= Screen.width;
				newPosition.y /= Screen.height;		
			}
			touchBegan.Invoke(newPosition);		
		}
	}
	public void DidEndTouch(Touch touch)
	{
		if(touchEnded != null)
		{
			Vector2 newPosition = Vector2.zero;
			if(Application.isPlaying)
			{
				newPosition = touch.position;
				newPosition.x /= anchors.x;
				newPosition.y /= anchors.y;	
			}
			else
			{
				newPosition = Input.mousePosition;
				newPosition.x /= Screen.width;
				newPosition.y /= Screen.height;		
			}
			touchEnded.Invoke(newPosition);		
		}
	}

	public void DidButtonPress()
	{
		if(buttonPress != null)
		{
			buttonPress.Invoke();
		}
	}
}
