/*
 * Spawns the small splash prefab wherever another collider enters this trigger, at the point on
 * this collider's bounds nearest the other collider's origin, set to a fixed low height.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class WaterCollision : MonoBehaviour
{
    public GameObject bigSplashPrefab;
    public GameObject smallSplashPrefab;

    Collider collider;

    float minimumHeight = 0.05f;
    // Use this for initialization
    void Start ()
	{
		collider = GetComponent<Collider>();
	}

	private void OnTriggerEnter(Collider otherCollider)
	{
        var splash = Instantiate(smallSplashPrefab);
        var position = collider.ClosestPointOnBounds(otherCollider.transform.position);
        position.y = minimumHeight;
        splash.transform.position = position;
	}
}
