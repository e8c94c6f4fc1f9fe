/*
 * Base class for touch gesture recognizers. InputManager passes each phase's touch list into the
 * protected internal hooks, which do nothing here until a subclass overrides them. A subclass
 * reports success by setting State to Recognized. That raises Recognized and then calls Reset, so
 * State reads Possible again by the time the setter returns.
 */
using UnityEngine;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Lanretor.Input
{
  public abstract class GestureRecognizer
  {
    #region Events

    private Action<GestureRecognizer> _recognized;
    /// <summary>
    /// Removing before adding means a handler subscribed twice is still called only once per
    /// recognition.
    /// </summary>
    public event Action<GestureRecognizer> Recognized
    {
      add {
        _recognized -= value;
        _recognized += value;
      }
      remove {
        _recognized -= value;
      }
    }

    #endregion

    private GestureRecognizerState _state;
    /** Sets whether the recognizer processes data. */
    public bool isEnabled = true;

    #region Initialization

    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    protected GestureRecognizer()
    {
    }

    #endregion

    #region Properties

    public GestureRecognizerState State
    {
      get { return _state; }
      set {
        _state = value;
        // The event fires before Reset, so handlers can still read subclass results.
        // SwipeGestureRecognizer's RecognizedDirections, for example, is cleared by its Reset.
        if (_state == GestureRecognizerState.Recognized) {
          FireRecognizedEvent();
          Reset();
        }
      }
    }

    #endregion

    #region Events

    protected virtual void FireRecognizedEvent()
    {
      // A disabled recognizer raises nothing, but the State setter still calls Reset afterwards.
      if (!isEnabled) return;

      if (_recognized != null) {
        _recognized(this);
      }
    }

    #endregion

    #region API

    /// <summary>
    /// Subclasses that keep extra results override this and call base so that State also returns to
    /// Possible.
    /// </summary>
    public virtual void Reset()
    {
      _state = GestureRecognizerState.Possible;
    }

    protected internal virtual void TouchesBegan(List<TouchPlus> touches)
    {
    }

    protected internal virtual void TouchesMoved(List<TouchPlus> touches)
    {
    }

    protected internal virtual void TouchesEnded(List<TouchPlus> touches)
    {
    }

    protected internal virtual void TouchesCanceled(List<TouchPlus> touches)
    {
    }

    protected internal virtual void TouchesStationary(List<TouchPlus> touches)
    {
    }

    #endregion
  }
}
