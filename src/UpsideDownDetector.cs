/*
 * Kills the boat while it is alive and grounded once this object's up axis points downward past
 * delta; the dot product is 1 when fully upside down and 0 when sideways.
 */
using UnityEngine;

public class UpsideDownDetector : MonoBehaviour
{
    public Boat boat;
    public Vector3 directionToCheck;
    public float delta;
    public float debug;

    void Update() {
        float dot = Vector3.Dot(Vector3.down, transform.up);
        debug = dot;
        if (boat.isAlive && boat.isGrounded && dot > delta) {
            Debug.LogError("UPSIDE DOWN!");
            boat.Die();
        }
    }
}
