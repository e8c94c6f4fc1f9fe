/*
 * Adds opt-in touch polling and handle-based coroutines to MonoBehaviour. ObserveTouches starts
 * one coroutine that, every frame, sorts Input.touches by phase into five reused lists and calls
 * the Touches* hooks in the order began, moved, stationary, ended, canceled. Subclasses override
 * the hooks they need. StopObservingTouches ends the polling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// MonoBehaviour with touch observation and coroutine tasks. While observing, each frame's
	/// Input.touches are sorted by phase and handed to the Touches* handlers.
	/// </summary>
	public class BaseBehaviour : MonoBehaviour
	{
		private Coroutine _observing;

		public void ObserveTouches()
		{
			// A second call while observing does nothing, so only one routine polls at a time.
			if (_observing == null)
			{
				_observing = StartCoroutine(ObserveTouchesRoutine());
			}
		}

		public void StopObservingTouches()
		{
			if (_observing != null)
			{
				StopCoroutine(_observing);
				// Clearing the handle lets a later ObserveTouches start a fresh routine.
				_observing = null;
			}
		}

		protected Task ScheduleTask(IEnumerator routine)
		{
			return new Task(this, routine);
		}

		protected virtual void TouchesBegan(List<Touch> touches)
		{
		}

		protected virtual void TouchesMoved(List<Touch> touches)
		{
		}

		protected virtual void TouchesEnded(List<Touch> touches)
		{
		}

		protected virtual void TouchesCanceled(List<Touch> touches)
		{
		}

		protected virtual void TouchesStationary(List<Touch> touches)
		{
		}

		private IEnumerator ObserveTouchesRoutine()
		{
			// The same lists are cleared and refilled each frame, so a handler that keeps a list
			// will see it emptied on the next frame.
			var began = new List<Touch>();
			var moved = new List<Touch>();
			var ended = new List<Touch>();
			var canceled = new List<Touch>();
			var stationary = new List<Touch>();
			while (true)
			{
				began.Clear();
				moved.Clear();
				ended.Clear();
				canceled.Clear();
				stationary.Clear();
				foreach (Touch touch in UnityEngine.Input.touches)
				{
					switch (touch.phase)
					{
						case TouchPhase.Began: began.Add(touch); break;
						case TouchPhase.Moved: moved.Add(touch); break;
						case TouchPhase.Ended: ended.Add(touch); break;
						case TouchPhase.Canceled: canceled.Add(touch); break;
						// Stationary touches, and any phase not listed above, land here.
						default: stationary.Add(touch); break;
					}
				}
				TouchesBegan(began);
				TouchesMoved(moved);
				TouchesStationary(stationary);
				TouchesEnded(ended);
				TouchesCanceled(canceled);
				yield return null;
			}
		}
	}
}
