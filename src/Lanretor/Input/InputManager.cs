/*
 * Singleton input hub that turns each phase's Unity Touch list into persistent TouchPlus objects
 * keyed by fingerId, then dispatches them. For each phase, every touch is first raised one by one
 * on the per-touch event. Next, every registered gesture recognizer gets the whole batch, and last
 * the batch event fires. It also computes screen scale factors once in SingleAwake. The
 * recognizers read PixelsPerCentimeterX/Y from the instance to turn pixel movement into
 * centimeters, so those values must be computed before any touch is judged.
 */
using UnityEngine;
using System.Collections.Generic;

using Lanretor.Util;

namespace Lanretor.Input
{
	public class InputManager : SingletonBehaviour<InputManager>
	{
		// Private Fields

		private List<GestureRecognizer>	_gestureRecognizers	= new List<GestureRecognizer>();
		/// <summary>
		/// Holds one TouchPlus per fingerId. Entries are added but never removed in this class, so
		/// a finger id that comes back reuses its earlier object through IngestTouch.
		/// </summary>
		private Dictionary<int, TouchPlus> _touches = new Dictionary<int, TouchPlus>();

		/// <summary>
		/// These per-phase buffers are cleared at the start of each call and reused. A handler that
		/// keeps the list will see its contents replaced on the next call of the same phase.
		/// </summary>
		private List<TouchPlus> _liveTouchesBegan = new List<TouchPlus>();
		private List<TouchPlus> _liveTouchesMoved = new List<TouchPlus>();
		private List<TouchPlus> _liveTouchesEnded = new List<TouchPlus>();
		private List<TouchPlus> _liveTouchesCanceled = new List<TouchPlus>();
		private List<TouchPlus> _liveTouchesStationary = new List<TouchPlus>();

		private System.Action<TouchPlus> _touchBeganEvent;
		/// <summary>
		/// Per-touch begin event, raised for each touch as it is ingested, before any recognizer
		/// sees the batch.
		/// </summary>
		public event System.Action<TouchPlus> TouchBeganEvent
		{
			add
			{
				_touchBeganEvent -= value; // in case it was already added
				_touchBeganEvent += value;
			}
			remove{ _touchBeganEvent -= value; }
		}

		private System.Action<List<TouchPlus>> _touchesBeganEvent;
		/// <summary>
		/// Batch begin event, raised only after every recognizer has handled the same list.
		/// </summary>
		public event System.Action<List<TouchPlus>> TouchesBeganEvent
		{
			add
			{
				_touchesBeganEvent -= value; // in case it was already added
				_touchesBeganEvent += value;
			}
			remove{ _touchesBeganEvent -= value; }
		}

		private System.Action<TouchPlus> _touchMovedEvent;
		/// <summary>
		/// Per-touch move event. Its add accessor, like every add accessor below, removes the
		/// handler first so a double subscription is called once.
		/// </summary>
		public event System.Action<TouchPlus> TouchMovedEvent
		{
			add
			{
				_touchMovedEvent -= value; // in case it was already added
				_touchMovedEvent += value;
			}
			remove{ _touchMovedEvent -= value; }
		}

		private System.Action<List<TouchPlus>> _touchesMovedEvent;
		/// <summary>
		/// Batch move event, raised after the recognizers.
		/// </summary>
		public event System.Action<List<TouchPlus>> TouchesMovedEvent
		{
			add
			{
				_touchesMovedEvent -= value; // in case it was already added
				_touchesMovedEvent += value;
			}
			remove{ _touchesMovedEvent -= value; }
		}

		private System.Action<TouchPlus> _touchEndedEvent;
		/// <summary>
		/// Per-touch end event, raised before recognizers evaluate taps or swipes.
		/// </summary>
		public event System.Action<TouchPlus> TouchEndedEvent
		{
			add
			{
				_touchEndedEvent -= value; // in case it was already added
				_touchEndedEvent += value;
			}
			remove{ _touchEndedEvent -= value; }
		}

		private System.Action<List<TouchPlus>> _touchesEndedEvent;
		/// <summary>
		/// Batch end event. By the time it fires, any Recognized events from recognizers have
		/// already fired.
		/// </summary>
		public event System.Action<List<TouchPlus>> TouchesEndedEvent
		{
			add
			{
				_touchesEndedEvent -= value; // in case it was already added
				_touchesEndedEvent += value;
			}
			remove{ _touchesEndedEvent -= value; }
		}

		private System.Action<TouchPlus> _touchCanceledEvent;
		/// <summary>
		/// Per-touch cancel event.
		/// </summary>
		public event System.Action<TouchPlus> TouchCanceledEvent
		{
			add
			{
				_touchCanceledEvent -= value; // in case it was already added
				_touchCanceledEvent += value;
			}
			remove{ _touchCanceledEvent -= value; }
		}

		private System.Action<List<TouchPlus>> _touchesCanceledEvent;
		/// <summary>
		/// Batch cancel event, raised after the recognizers.
		/// </summary>
		public event System.Action<List<TouchPlus>> TouchesCanceledEvent
		{
			add
			{
				_touchesCanceledEvent -= value; // in case it was already added
				_touchesCanceledEvent += value;
			}
			remove{ _touchesCanceledEvent -= value; }
		}

		private System.Action<TouchPlus> _touchStationaryEvent;
		/// <summary>
		/// Per-touch stationary event.
		/// </summary>
		public event System.Action<TouchPlus> TouchStationaryEvent
		{
			add
			{
				_touchStationaryEvent -= value; // in case it was already added
				_touchStationaryEvent += value;
			}
			remove{ _touchStationaryEvent -= value; }
		}

		private System.Action<List<TouchPlus>> _touchesStationaryEvent;
		/// <summary>
		/// Batch stationary event, raised after the recognizers.
		/// </summary>
		public event System.Action<List<TouchPlus>> TouchesStationaryEvent
		{
			add
			{
				_touchesStationaryEvent -= value; // in case it was already added
				_touchesStationaryEvent += value;
			}
			remove{ _touchesStationaryEvent -= value; }
		}

		/// <summary>
		/// World units per screen pixel on x and y. It stays at its previous value, zero at first,
		/// when the camera is not orthographic.
		/// </summary>
		private Vector2 _pixelsToPoints;

		/// <summary>
		/// Centimeters per inch, used to turn dots-per-inch into pixels per centimeter.
		/// </summary>
		private const float _inchesToCentimeters = 2.54f;
		private float _pixelsPerCentimeter;		/**@brief Calculated number of on-screen pixels for each centimeter of the physical display */
		private float _pixelsPerCentimeterX;
		private float _pixelsPerCentimeterY;

		public Vector2 PixelsToPoints{ get{ return _pixelsToPoints; } }
		public float PixelsPerCentimeter{ get{ return _pixelsPerCentimeter; } }
		public float PixelsPerCentimeterX{ get{ return _pixelsPerCentimeterX; } }
		public float PixelsPerCentimeterY{ get{ return _pixelsPerCentimeterY; } }
		
		/// <summary>
		/// Runs once when the singleton wakes. It needs Camera.main to exist at that point, because
		/// the first call reads camera.orthographic.
		/// </summary>
		protected override void SingleAwake()
		{
			ComputePixelsToPointsMultiplier(Camera.main);
			ComputePixelsToCentimetersMultipler();
		}

		public void AddGestureRecognizer( GestureRecognizer gestureRecognizer )
		{
			_gestureRecognizers.Add(gestureRecognizer);
		}

		/// <summary>
		/// Resetting first returns State to Possible and clears any subclass results, such as swipe
		/// directions, before the recognizer is dropped.
		/// </summary>
		public void RemoveGestureRecognizer( GestureRecognizer gestureRecognizer )
		{
			gestureRecognizer.Reset();
			_gestureRecognizers.Remove(gestureRecognizer);
		}

		/// <summary>
		/// Every recognizer is reset before the list is emptied, the same as a single removal.
		/// </summary>
		public void RemoveAllGestureRecognizers()
		{
			foreach( GestureRecognizer item in _gestureRecognizers )
			{
				item.Reset();
			}
			_gestureRecognizers.Clear();
		}

		public bool HasGestureRecognizer( GestureRecognizer gestureRecognizer )
		{
			return _gestureRecognizers.Contains(gestureRecognizer);
		}

		/// <summary>
		/// For example, orthographicSize 5 and aspect 16/9 on a 1920x1080 screen give a view of
		/// 17.78 x 10 world units, so both factors come to about 0.00926 units per pixel.
		/// </summary>
		public void ComputePixelsToPointsMultiplier( Camera camera )
		{
			// A perspective camera has no constant units-per-pixel scale, so the call returns and
			// the old value is kept.
			if( !camera.orthographic ){ return; }

			Vector2 pointsPerScreen = new Vector2( camera.aspect * camera.orthographicSize * 2f , camera.orthographicSize * 2f );
			_pixelsToPoints = new Vector2( pointsPerScreen.x / Screen.width, pointsPerScreen.y / Screen.height );
		}

		/// <summary>
		/// For example, a reported density of 254 dpi gives 254 / 2.54 = 100 pixels per centimeter.
		/// X and Y use their own densities because the two axes can differ.
		/// </summary>
		public void ComputePixelsToCentimetersMultipler()
		{
			_pixelsPerCentimeter = ScreenHelper.PPI / _inchesToCentimeters;
			_pixelsPerCentimeterX = ScreenHelper.XDPI / _inchesToCentimeters;
			_pixelsPerCentimeterY = ScreenHelper.YDPI / _inchesToCentimeters;
		}

		/// <summary>
		/// Each phase method follows the same order: ingest or create each touch, raise its
		/// per-touch event, collect it, then feed the recognizers and raise the batch event.
		/// </summary>
		protected override void TouchesBegan( List<Touch> touches )
		{
			_liveTouchesBegan.Clear();
			foreach( Touch touch in touches )
			{
				TouchPlus liveTouch;
				// A known finger updates its existing TouchPlus. An unknown one gets a new entry,
				// so a begin for a reused id keeps the same object.
				if( _touches.ContainsKey( touch.fingerId ) )
				{
					liveTouch = _touches[ touch.fingerId ];
					liveTouch.IngestTouch( touch );
				}
				else
				{
					liveTouch = new TouchPlus( touch );
					_touches.Add( touch.fingerId, liveTouch );
				}
				
				// This fires while the loop is still running, so a handler may see this touch
				// updated before later touches in the same call.
				if(_touchBeganEvent != null){ _touchBeganEvent( liveTouch ); }

				_liveTouchesBegan.Add( liveTouch );
			}
			// An empty input list skips both the recognizers and the batch event.
			if( _liveTouchesBegan.Count > 0 )
			{
				// The recognizer list is walked with foreach. Adding or removing recognizers from
				// inside a recognizer's callback during this loop would make the enumeration
				// throw.
				foreach( GestureRecognizer recognizer in _gestureRecognizers )
				{
					recognizer.TouchesBegan( _liveTouchesBegan );
				}
				if(_touchesBeganEvent != null){ _touchesBeganEvent( _liveTouchesBegan ); }
			}
		}

		protected override void TouchesMoved( List<Touch> touches )
		{
			#region Live version
			_liveTouchesMoved.Clear();
			foreach( Touch touch in touches )
			{
				TouchPlus liveTouch;
				// A touch first seen in the moved phase, without a prior begin, is still created
				// and dispatched.
				if( _touches.ContainsKey( touch.fingerId ) )
				{
					liveTouch = _touches[ touch.fingerId ];
					liveTouch.IngestTouch( touch );
				}
				else
				{
					liveTouch = new TouchPlus( touch );
					_touches.Add( touch.fingerId, liveTouch );
				}

				if( _touchMovedEvent != null ){ _touchMovedEvent( liveTouch ); }

				_liveTouchesMoved.Add( liveTouch );
			}
			// As with begin, an empty batch reaches neither the recognizers nor the batch event.
			if( _liveTouchesMoved.Count > 0 )
			{
				foreach( GestureRecognizer recognizer in _gestureRecognizers )
				{
					recognizer.TouchesMoved( _liveTouchesMoved );
				}
				if( _touchesMovedEvent != null ){ _touchesMovedEvent( _liveTouchesMoved ); }
			}
			#endregion Live version
		}

		protected override void TouchesEnded( List<Touch> touches )
		{
			_liveTouchesEnded.Clear();
			foreach( Touch touch in touches )
			{
				TouchPlus liveTouch;
				if( _touches.ContainsKey( touch.fingerId ) )
				{
					// The ended touch stays in the dictionary after this call and is reused if the
					// same fingerId begins again.
					liveTouch = _touches[ touch.fingerId ];
					liveTouch.IngestTouch( touch );
				}
				else
				{
					liveTouch = new TouchPlus( touch );
					_touches.Add( touch.fingerId, liveTouch );
				}
				
				if( _touchEndedEvent != null ){ _touchEndedEvent( liveTouch ); }

				_liveTouchesEnded.Add( liveTouch );
			}
			if( _liveTouchesEnded.Count > 0 )
			{
				// Tap and swipe recognizers decide here, so their Recognized events fire inside
				// this loop, before TouchesEndedEvent.
				foreach( GestureRecognizer recognizer in _gestureRecognizers )
				{
					recognizer.TouchesEnded( _liveTouchesEnded );
				}
				if( _touchesEndedEvent != null ){ _touchesEndedEvent( _liveTouchesEnded ); }
			}
		}

		protected override void TouchesCanceled( List<Touch> touches )
		{
			_liveTouchesCanceled.Clear();
			foreach( Touch touch in touches )
			{
				TouchPlus liveTouch;
				// Canceled touches go through the same lookup-or-create step, so a cancel for an
				// unknown id adds a new entry.
				if( _touches.ContainsKey( touch.fingerId ) )
				{
					liveTouch = _touches[ touch.fingerId ];
					liveTouch.IngestTouch( touch );
				}
				else
				{
					liveTouch = new TouchPlus( touch );
					_touches.Add( touch.fingerId, liveTouch );
				}
				
				if( _touchCanceledEvent != null ){ _touchCanceledEvent( liveTouch ); }

				_liveTouchesCanceled.Add( liveTouch );
			}
			if( _liveTouchesCanceled.Count > 0 )
			{
				// Recognizers are told of cancels through their TouchesCanceled hook. The swipe
				// and tap recognizers do not override it, so their stored points stay as they are.
				foreach( GestureRecognizer recognizer in _gestureRecognizers )
				{
					recognizer.TouchesCanceled( _liveTouchesCanceled );
				}
				if( _touchesCanceledEvent != null ){ _touchesCanceledEvent( _liveTouchesCanceled ); }
			}
		}

		protected override void TouchesStationary( List<Touch> touches )
		{
			_liveTouchesStationary.Clear();
			foreach( Touch touch in touches )
			{
				TouchPlus liveTouch;
				// Stationary touches are refreshed through IngestTouch like every other phase.
				if( _touches.ContainsKey( touch.fingerId ) )
				{
					liveTouch = _touches[ touch.fingerId ];
					liveTouch.IngestTouch( touch );
				}
				else
				{
					liveTouch = new TouchPlus( touch );
					_touches.Add( touch.fingerId, liveTouch );
				}

				if( _touchStationaryEvent != null ){ _touchStationaryEvent( liveTouch ); }

				_liveTouchesStationary.Add( liveTouch );
			}
			if( _liveTouchesStationary.Count > 0 )
			{
				foreach( GestureRecognizer recognizer in _gestureRecognizers )
				{
					// Both recognizers shown leave TouchesStationary as the base no-op.
					recognizer.TouchesStationary( _liveTouchesStationary );
				}
				if(_touchesStationaryEvent != null){ _touchesStationaryEvent( _liveTouchesStationary ); }
			}
		}
	}
}
