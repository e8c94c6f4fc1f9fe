/*
 * Turns touch begin, drag and end calls into scaled Vector2 UnityEvents, sending deltas from the
 * last point in Relative mode, and lets the space key stand in for a touch. The Obsolete attribute
 * with error set to true makes any use of the type a compile error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[Obsolete("Deprecated. Use InputManager instead. Kept here for reference, but this should be deleted in future versions", true)]
public class RowControl : MonoBehaviour {

    public enum RowControlMode {
        Absolute,
        Relative
    };
    public Vector2 screenScale;

    public DragMovedEvent dragMoved;
    public TouchEndEvent touchEnded;
    public TouchBeginEvent touchBegan;
    public TouchButtonPressEvent buttonPress;
    public RowControlMode mode;


    private Vector2 previous;
    private float cachedWidth;
    private float cachedHeight;
    // Use this for initialization
    void Start () {
        // Reciprocals of the screen size, so multiplying a pixel position gives a 0 to 1 fraction:
        // x 960 on a 1920-wide screen becomes 0.5.
        cachedHeight = 1f / Screen.height;
        cachedWidth = 1f / Screen.width;
        // Resets any inspector value to (1, 1) at startup.
        screenScale = Vector2.one;
    }

    public void DidMoveDrag(Vector2 touchVector) {
        if (dragMoved != null) {
            // Relative mode sends the step since the last call: with previous 0.2 and a new point
            // of 0.5, it sends 0.3 and stores 0.5.
            if (mode == RowControlMode.Relative) {
                Vector3 current = touchVector;
                touchVector -= previous;
                previous = current;
            }
            
            touchVector = new Vector2(touchVector.x * screenScale.x, touchVector.y * screenScale.y);//apply scaling once only
            dragMoved.Invoke(touchVector);
        }
    }
    public void DidBeginTouch(Vector2 touchVector){
        if (touchBegan != null) {
            // Stores the unscaled point as the base for later Relative deltas, but only when
            // touchBegan is set.
            previous = touchVector;

            touchVector = new Vector2(touchVector.x * screenScale.x, touchVector.y * screenScale.y);//apply scaling once only
            touchBegan.Invoke(touchVector);
        }
    }
    public void DidEndTouch(Vector2 touchVector) {
        if (touchEnded != null) {
            if (mode == RowControlMode.Relative) {
                Vector3 current = touchVector;
                touchVector -= previous;
                previous = current;
            }
            
            touchVector = new Vector2(touchVector.x * screenScale.x, touchVector.y * screenScale.y);//apply scaling once only
            touchEnded.Invoke(touchVector);
        }
    }

    void Update () {
        Vector2 touchVector = previous;
        // The space key path skips screenScale, and on release it sends the last stored point
        // rather than a delta.
        if (Input.GetKeyDown(KeyCode.Space)) {
            Vector2 position = Input.mousePosition;
            position.x *= cachedWidth;
            position.y *= cachedHeight;
            previous = position;
            touchBegan.Invoke(position);
        }

        if (Input.GetKeyUp(KeyCode.Space)) {
            touchVector += new Vector2(0, 0);
            touchEnded.Invoke(touchVector);
        }
    }
}

/// <summary>
/// Concrete subclasses of the generic UnityEvent so Unity can serialize them and show them in the
/// inspector.
/// </summary>
[Serializable]
public class DragMovedEvent : UnityEvent<Vector2> { }
[Serializable]
public class TouchEndEvent : UnityEvent<Vector2> { }
[Serializable]
public class TouchBeginEvent : UnityEvent<Vector2> { }
[Serializable]
public class TouchButtonPressEvent : UnityEvent { }
