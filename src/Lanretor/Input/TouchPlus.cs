using UnityEngine;

namespace Lanretor.Input
{
	/// <summary>
	/// A finger's touch with where and when it began. Reused per fingerId: a Began phase restarts
	/// the start values.
	/// </summary>
	public class TouchPlus
	{
		public int id;
		public Vector2 position;
		public Vector2 deltaPosition;
		public Vector2 startPosition;
		public float deltaTime;
		/// <summary>Time.time at the Began phase.</summary>
		public float startTime;
		/// <summary>Time.frameCount at the latest ingest.</summary>
		public int frameCount;
		public int startFrameCount;

		public TouchPlus(Touch touch)
		{
			id = touch.fingerId;
			Begin(touch);
			IngestTouch(touch);
		}

		public void IngestTouch(Touch touch)
		{
			if (touch.phase == TouchPhase.Began)
			{
				Begin(touch);
			}
			position = touch.position;
			deltaPosition = touch.deltaPosition;
			deltaTime = touch.deltaTime;
			frameCount = Time.frameCount;
		}

		private void Begin(Touch touch)
		{
			startPosition = touch.position;
			startTime = Time.time;
			startFrameCount = Time.frameCount;
		}
	}
}
