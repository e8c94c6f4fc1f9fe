/*
 * Each physics step, copies the x, y and z axes that are switched on from targetTransform's
 * position onto this object. targetTransform must be assigned.
 */
using UnityEngine;

public class PositionCopierFixedXYZ : MonoBehaviour
{
	public bool x = false;
	public bool y = false;
	public bool z = false;

	public Transform targetTransform;

	public void FixedUpdate() {
		var newPosition = transform.position;
		if(x) {
			newPosition.x = targetTransform.position.x;
		}
		if(y) {
			newPosition.y = targetTransform.position.y;
		}
		if(z) {
			newPosition.z = targetTransform.position.z;
		}
		transform.position = newPosition;
	}
}
