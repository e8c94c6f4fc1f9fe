/*
 * Pickup that, when a PowerupCollector with a living boat touches it and no trial is running,
 * turns on screenshot mode and hands itself back to its Recyclable if one is attached.
 */
using UnityEngine;

namespace Rowan.Powerups {
	public class ScreenshotItem : MonoBehaviour {
		
		private Lanretor.Recycler.Recyclable recyclable;
		// Use this for initialization
		void Start () {
			recyclable = GetComponent<Lanretor.Recycler.Recyclable>();
		}
		
		protected virtual void OnTriggerEnter(Collider collider)
		{
			var collector = collider.GetComponent<PowerupCollector>();
			if (collector != null && collector.boat.isAlive && !Lanretor.Util.SingletonBehaviour<PlayerDataManager>.Instance.IsRunningTrial())
			{
                Lanretor.Util.SingletonBehaviour<GameManager>.Instance.TriggerScreenshotMode();

                if (recyclable)
				{
					recyclable.Return();
				}
			}
		}
	}
}
