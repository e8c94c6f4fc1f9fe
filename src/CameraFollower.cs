/*
 * Keeps the object at the offset from target that it had in Start, applying that offset again
 * every frame.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    private Vector3 delta;
    public Transform target;

    void Start() {
        delta = transform.position - target.position;
    }

    void Update() {
        transform.position = target.position + delta;
    }
}
