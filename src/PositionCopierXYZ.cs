/*
 * Each frame, copies the x, y and z axes that are switched on from targetTransform's position onto
 * this object. Frames where targetTransform is unset or destroyed are skipped.
 */
using UnityEngine;

public class PositionCopierXYZ : MonoBehaviour
{
	public bool x = false;
	public bool y = false;
	public bool z = false;

	public Transform targetTransform;

	public void Update() {
		if (targetTransform) {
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
}
