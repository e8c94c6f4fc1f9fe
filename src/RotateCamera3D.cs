/*
 * Orbit camera around the boat. StartAction seeds a direction from the current offset. Each frame,
 * the action routine re-reads the boat's center of mass, shortens the arm where a ray hits
 * obstacles or water, snaps to that point and looks at the pivot. Move turns 2D input into changes
 * of that direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateCamera3D : RoutineAction {

    public Vector3 rotatePoint;
    public Vector3 currentDirection;
    public float distanceRange;
    private float currentDistance;
    public float smoothTime = 0.3f;
    private Vector3 velocity = Vector3.zero;

    public Vector3 targetPosition;

    public Vector2 rotateScale;
    public Vector2 roofClamp;

    // Use this for initialization
    void Start () {
	}
	
    public override void StartAction() {
        rotatePoint = GameManager.Instance.boat.CenterOfMass();
        currentDirection = (transform.position - rotatePoint).normalized;
        currentDistance = Vector3.Distance(transform.position, rotatePoint);
        // This first target uses the full distanceRange; hits are only checked once the routine
        // runs.
        targetPosition = rotatePoint + currentDirection * distanceRange;
        base.StartAction();
    }

    protected override IEnumerator ActionRoutine() {
        
        // Loops until the coroutine is stopped from outside.
        while(true) {
            RecalculateTarget();

            transform.position = targetPosition;
            transform.LookAt(rotatePoint);
            yield return null;
        }
    }

    public void Move(Vector2 rotate) {
        float rotateNormalization = 4.0f;

        // 4 × 0.0027777778 ≈ 0.0111, so input 1 with scale 1 adds about 0.011 along the camera's
        // up before renormalizing.
        currentDirection += rotateNormalization * 0.0027777778f * transform.up * rotate.y * rotateScale.y;
        currentDirection += rotateNormalization * 0.0027777778f * transform.right * rotate.x * rotateScale.x;
        // The clamp runs before Normalize, so the final y may sit slightly outside roofClamp after
        // rescaling.
        currentDirection.y = Mathf.Clamp(currentDirection.y, roofClamp.x, roofClamp.y);
        currentDirection.Normalize();
    }


    private void RecalculateTarget() {
        rotatePoint = GameManager.Instance.boat.CenterOfMass();
        float distance = CalculateDistance(currentDirection);

        targetPosition = rotatePoint + currentDirection * distance;
    }

    private float CalculateDistance(Vector3 currentDirection) {

        int layerMask = 1 << LayerMask.NameToLayer("Obstacles") | 1 << LayerMask.NameToLayer("MovingObstacle") | 1 << LayerMask.NameToLayer("Water");

        RaycastHit[] hits = Physics.RaycastAll(rotatePoint, currentDirection, distanceRange, layerMask);

        // RaycastAll returns hits unordered, so the shortest is searched for; with distanceRange
        // 10 and a hit at 3 the arm is 2.5, and with no hit it is 9.5.
        float min = distanceRange;
        foreach(RaycastHit hit in hits) {
            if (min > hit.distance) {
                min = hit.distance;
            }
        }

        // Stops half a unit short of the hit so the camera stays outside the surface, and never
        // passes the pivot.
        return Mathf.Max(min - 0.5f, 0f);

    }


    void OnDrawGizmos() {
        // Magenta shows the clipped target, green the full-length arm.
        Gizmos.color = Color. magenta;
        Gizmos.DrawLine(rotatePoint, targetPosition);
        Gizmos.DrawSphere(targetPosition, 0.25f);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(rotatePoint, rotatePoint + currentDirection * distanceRange);
    }

	
}//RotateCamera3D
