/*
 * Recognizes swipes by recording the positions of each touch id from begin through end. When a
 * touch ends, it checks that the stroke was quick, long enough and nearly straight, then maps its
 * angle to one of eight directions. If that direction is in Directions, it sets State to
 * Recognized. When MinTouchesRequired is above 1, it first waits until that many touches end in
 * the same direction within MaxSimultaneousSwipeInterval. Handlers must read RecognizedDirections
 * inside the Recognized callback, because the Reset that follows clears it.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Lanretor.Util;

namespace Lanretor.Input
{
  public class SwipeGestureRecognizer : GestureRecognizer
  {
    /// <summary>
    /// Counts touches that ended in one direction, together with the time the current counting
    /// window opened.
    /// </summary>
    private struct SwipeDirectionData
    {
      public float startTime;
      public int touchCount;
    }

    /// <summary>
    /// Snapshot of a touch at one phase, stored in the per-id point list.
    /// </summary>
    private struct PointData
    {
      private Vector2 _position;
      private float _deltaTime;

      public PointData(TouchPlus touch)
      {
        _position = touch.position;
        _deltaTime = touch.deltaTime;
      }

      public Vector2 Position
      {
        get { return _position; }
      }

      public float DeltaTime
      {
        get { return _deltaTime; }
      }
    }

    /// <summary>
    /// Bits of every direction recognized since the last Reset. They are OR'd in before State is
    /// set, so the event can see them.
    /// </summary>
    private SwipeDirection _recognizedDirections;
    public SwipeDirection RecognizedDirections { get { return _recognizedDirections; } }

    // Default values
    private const float MAX_SWIPE_DURATION_DEFAULT = 0.25f;
    private const float MIN_SWIPE_DISTANCE_DEFAULT = 2f;
    private const float FUZZINESS_FACTOR = 10f;
    /// <summary>
    /// The path's squared length may exceed the straight-line squared distance by at most 10
    /// percent.
    /// </summary>
    private const float FUZZINESS_MULTIPLIER = 1.1f;
    private const float MAX_SIMULTANEOUS_SWIPE_INTERVAL_DEFAULT = 0.125f;

    private float _minSwipeDistance = MIN_SWIPE_DISTANCE_DEFAULT;
    /// <summary>
    /// Equals the default distance squared (2 * 2), which the MinSwipeDistance setter keeps in
    /// sync.
    /// </summary>
    private float _minSwipeDistanceSqr = 4;
    private float _maxSwipeDuration = MAX_SWIPE_DURATION_DEFAULT;
    private int _minTouchesRequired = 1;
    private float _maxSimultaneousSwipeInterval = MAX_SIMULTANEOUS_SWIPE_INTERVAL_DEFAULT;
    private SwipeDirection _directions = SwipeDirection.Cardinal;

    private Dictionary<int, List<PointData>>                   _touchPoints = new Dictionary<int, List<PointData>>();
    private Dictionary<SwipeDirection, SwipeDirectionData>     _trackedDirections = new Dictionary<SwipeDirection, SwipeDirectionData>();

    #region Initialization

    [SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
    public SwipeGestureRecognizer()
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// Measured in centimeters, since DetectSwipe compares it against displacement divided by
    /// pixels per centimeter.
    /// </summary>
    public float MinSwipeDistance
    {
      get { return _minSwipeDistance; }
      set {
        _minSwipeDistance = value;
        _minSwipeDistanceSqr = value * value;
      }
    }

    public float MaxSwipeDuration
    {
      get { return _maxSwipeDuration; }
      set { _maxSwipeDuration = value; }
    }

    public int MinTouchesRequired
    {
      get { return _minTouchesRequired; }
      set { _minTouchesRequired = value; }
    }

    public float MaxSimultaneousSwipeInterval
    {
      get { return _maxSimultaneousSwipeInterval; }
      set { _maxSimultaneousSwipeInterval = value; }
    }

    public SwipeDirection Directions
    {
      get { return _directions; }
      set { _directions = value; }
    }
    #endregion

    #region API

    public override void Reset()
    {
      base.Reset();
      _recognizedDirections = SwipeDirection.None;
    }

    protected internal override void TouchesBegan(List<TouchPlus> touches)
    {
      if (!isEnabled) return;

      int len = touches.Count;
      for (int i = 0; i < len; i++)
      {
        TouchPlus touch = touches[i];

        List<PointData> pointDataList;
        // A begin for a known id restarts its point list, so points from an earlier stroke never
        // carry over.
        if (_touchPoints.TryGetValue(touch.id, out pointDataList))
        {
          pointDataList.Clear();
        }
        else
        {
          pointDataList = new List<PointData>();
          _touchPoints.Add(touch.id, pointDataList);
        }
        pointDataList.Add(new PointData(touch));
      }
    }

    protected internal override void TouchesMoved(List<TouchPlus> touches)
    {
      if (!isEnabled) return;

      int len = touches.Count;
      for (int i = 0; i < len; i++)
      {
        TouchPlus touch = touches[i];

        List<PointData> pointDataList;
        // Moves for ids that never began are ignored, so those touches cannot swipe.
        if (_touchPoints.TryGetValue(touch.id, out pointDataList))
        {
          pointDataList.Add(new PointData(touch));
        }
      }
    }

    protected internal override void TouchesEnded(List<TouchPlus> touches)
    {
      if (!isEnabled) return;

      int len = touches.Count;
      for (int i = 0; i < len; i++)
      {
        TouchPlus touch = touches[i];

        List<PointData> pointDataList;
        if (_touchPoints.TryGetValue(touch.id, out pointDataList))
        {
          // The end position is added before detection, so a begin followed by an end gives the
          // two points the check needs.
          pointDataList.Add(new PointData(touch));
          SwipeDirection swipeDirection = DetectSwipe(touch);
          // The detected direction must be one of the allowed Directions. None (or a disallowed
          // direction) is ignored here, but the point list is still cleared below.
          if ((swipeDirection & _directions) > 0)
          {
            if (_minTouchesRequired > 1)
            {
              SwipeDirectionData directionData;
              if (_trackedDirections.TryGetValue(swipeDirection, out directionData))
              {
                // For example, with an interval of 0.125: a first touch at 1.00 opens the window,
                // one at 1.10 makes the count 2, but one at 1.20 restarts the count at 1.
                if (Time.time > directionData.startTime + _maxSimultaneousSwipeInterval)
                {
                  directionData.startTime = Time.time;
                  directionData.touchCount = 1;
                }
                else
                {
                  directionData.touchCount++;
                }
                // SwipeDirectionData is a struct, so the modified copy must be written back into
                // the dictionary.
                _trackedDirections[swipeDirection] = directionData;
              }
              else
              {
                directionData = new SwipeDirectionData()
                {
                  startTime = Time.time,
                  touchCount = 1
                };
                _trackedDirections.Add(swipeDirection, directionData);
              }

              // With MinTouchesRequired 2, the second matching touch inside the window fires
              // Recognized and drops the tracking entry, so a third touch starts a new count.
              if (directionData.touchCount >= _minTouchesRequired)
              {
                _recognizedDirections |= swipeDirection;
                State = GestureRecognizerState.Recognized;
                _trackedDirections.Remove(swipeDirection);
              }
            }
            else
            {
              _recognizedDirections |= swipeDirection;
              State = GestureRecognizerState.Recognized;
            }
          }
          // The list stays in the dictionary but empty, so later moves on this id only add points
          // again after a new begin.
          pointDataList.Clear();
        }
      }
    }

    #endregion
    #region Private

    private SwipeDirection DetectSwipe(TouchPlus touch)
    {
      List<PointData> pointDataList;
      if (_touchPoints.TryGetValue(touch.id, out pointDataList))
      {
        // Too slow normally means no swipe. For example, with a maximum of 0.25, a touch spanning
        // 0.4 s over many frames returns None. If it spanned exactly one frame whose own unscaled
        // length was 0.4, it is still evaluated.
        if (Time.time > touch.startTime + _maxSwipeDuration)
        {
          if (touch.frameCount - touch.startFrameCount == 1)
          {
            if (Time.unscaledDeltaTime < _maxSwipeDuration) return SwipeDirection.None; // To cancel taps from gutting swipes
          }
          else
          {
            return SwipeDirection.None;
          }
        }

        int len = pointDataList.Count;
        // Fewer than two points gives no displacement to measure.
        if (len < 2) return SwipeDirection.None;

        PointData first = pointDataList[0];
        PointData last = pointDataList[len - 1];

        // Calculate displacement in centimeters
        float xCM = InputManager.Instance.PixelsPerCentimeterX;
        float yCM = InputManager.Instance.PixelsPerCentimeterY;

        // Each axis is converted with its own density, so dx and dy are in centimeters even when x
        // and y densities differ.
        float dx = Mathf.Abs(last.Position.x - first.Position.x) / xCM;
        float dy = Mathf.Abs(last.Position.y - first.Position.y) / yCM;

        // dSqr is in square centimeters
        float dSqr = new Vector2(dx, dy).sqrMagnitude;

        // For example, with the 2 cm default the threshold is 4: a move of 1.5 cm by 1 cm gives
        // 3.25 and is rejected.
        if (dSqr < _minSwipeDistanceSqr) return SwipeDirection.None;

        // pxSqr is the squared length of the accumulated path, in square centimeters
        float pxSqr = 0;
        Vector2 accumulatedDistance = Vector2.zero;
        for (int i = 1; i < len; i ++)
        {
            // Absolute step sizes are summed per axis, so backtracking adds length instead of
            // cancelling it.
            float sdx = Mathf.Abs(pointDataList[i].Position.x - pointDataList[i-1].Position.x);
            float sdy = Mathf.Abs(pointDataList[i].Position.y - pointDataList[i - 1].Position.y);

            accumulatedDistance += new Vector2(sdx, sdy);
        }

        accumulatedDistance = new Vector2(accumulatedDistance.x / xCM, accumulatedDistance.y / yCM);
        pxSqr = accumulatedDistance.sqrMagnitude;

        // For example, a stroke going 3 cm right, 1 back, then 1 right has a net displacement of 3
        // (squared 9) and a path of 5 (squared 25). Since 25 exceeds 9.9, it is rejected as not
        // straight.
        if (pxSqr > dSqr*FUZZINESS_MULTIPLIER) return SwipeDirection.None;

        Vector2 direction = (last.Position - first.Position).normalized;
        float rad = Mathf.Atan2(direction.y, direction.x);
        float degree = rad * 180 / Mathf.PI;
        // Atan2 returns -180 to 180. Adding 360 to negatives puts the angle in 0 to 360, and
        // subtracting it from 360 reverses the direction of rotation. For example, direction (0,1)
        // gives 90, then 270, which maps to Up.
        if (degree < 0) degree = 360 + degree;
        degree = 360 - degree;

        return GetSwipeDirectionFromAngle(degree);
      }
      return SwipeDirection.None;
    }

    private SwipeDirection GetSwipeDirectionFromAngle(float angle)
    {
      //0 is right, 90 is down, 180 is left, 270 is up
      if (angle >= 292.5f && angle <= 337.5f) return SwipeDirection.UpRight;
      // Ranges share their boundaries, and the earlier check wins. For example, exactly 292.5
      // returns UpRight.
      if (angle >= 247.5f && angle <= 292.5f) return SwipeDirection.Up;
      if (angle >= 202.5f && angle <= 247.5f) return SwipeDirection.UpLeft;
      if (angle >= 157.5f && angle <= 202.5f) return SwipeDirection.Left;
      if (angle >= 112.5f && angle <= 157.5f) return SwipeDirection.DownLeft;
      if (angle >= 67.5f && angle <= 112.5f) return SwipeDirection.Down;
      if (angle >= 22.5f && angle <= 67.5f) return SwipeDirection.DownRight;

      // Right is what remains: angles from 337.5 up to 360 and from 0 to 22.5. Direction (1,0)
      // gives 360 and lands here.
      return SwipeDirection.Right;
    }
    #endregion
  }
}
