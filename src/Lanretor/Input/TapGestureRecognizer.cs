/*
 * Recognizes a tap when a touch ends after moving no more than maxDeltaDistance centimeters on
 * either axis and lasting no longer than maxTapDuration. Only the end phase is overridden, so
 * begin and move data are not stored. Distances are read from InputManager's pixels-per-centimeter
 * values.
 */
using UnityEngine;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

using Lanretor.Util;

namespace Lanretor.Input
{
	public class TapGestureRecognizer : GestureRecognizer
	{
		// Default values

    private static float MAX_TAP_DURATION_DEFAULT = 0.125f;
    private static float MAX_DELTA_DISTANCE_DEFAULT = 0.2f;
    private static float MAX_CONSECUTIVE_TAP_INTERVAL = 0.125f;
    private static float MAX_SIMULTANEOUS_TAP_INTERVAL = 0.125f;

    #region Fields


		
		public int consecutiveTapsRequired = 1;
		public int simuletaneousTapsRequired = 1;

		public float maxTapDuration = MAX_TAP_DURATION_DEFAULT;
		public float maxDeltaDistance = MAX_DELTA_DISTANCE_DEFAULT;
		public float maxConsecutiveTapInterval = MAX_CONSECUTIVE_TAP_INTERVAL;
		public float maxSimultaneousTapInterval = MAX_SIMULTANEOUS_TAP_INTERVAL;

		private float	_touchBeganTime;
		private int		_tapsPerformed;
		#endregion


		#region Initialization
		[SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
		public TapGestureRecognizer() : this( MAX_TAP_DURATION_DEFAULT, MAX_DELTA_DISTANCE_DEFAULT )
		{
		}

		/// <summary>
		/// The parameterless constructor passes the defaults, 0.125 s and 0.2 cm, through this
		/// constructor.
		/// </summary>
		public TapGestureRecognizer( float maxTapDuration, float maxDeltaDistance )
		{
			this.maxTapDuration = maxTapDuration;
			this.maxDeltaDistance = maxDeltaDistance;
		}
		#endregion


		#region Properties
		#endregion


		#region API
		protected internal override void TouchesEnded( List<TouchPlus> touches )
		{
			if( !isEnabled ){ return; }

			// Setting Recognized resets State to Possible at once, so each qualifying touch in the
			// same batch fires its own Recognized event.
			if( State == GestureRecognizerState.Possible )
			{
				int len = touches.Count;
				for( int i=0; i<len; i++ )
				{
					TouchPlus touch = touches[ i ];
					if( MeetsTapRequirements( touch ) )
					{
						State = GestureRecognizerState.Recognized;
					}
				}
			}
		}

		private bool MeetsTapRequirements( TouchPlus touch )
		{
			// For example, at 40 pixels per centimeter, a 10-pixel drift is 0.25 cm, which exceeds
			// the 0.2 default, so the touch is not a tap.
			if(Math.Abs(touch.position.x - touch.startPosition.x)/InputManager.Instance.PixelsPerCentimeterX > maxDeltaDistance ){ return false; }
			if(Math.Abs(touch.position.y - touch.startPosition.y)/InputManager.Instance.PixelsPerCentimeterY > maxDeltaDistance ){ return false; }

			// A touch that took too long still counts if it began and ended on consecutive frames
			// and that single frame itself lasted longer than maxTapDuration.
			if(Time.time > touch.startTime + maxTapDuration)
			{
				if(touch.frameCount - touch.startFrameCount == 1 && Time.unscaledDeltaTime > maxTapDuration)
				{
					return true;
				}

				return false;
			}
			return true;
		}
		#endregion
	}
}
