using UnityEngine;

/// <summary>
/// Prototype follower: moves toward target at speed units per second.
/// </summary>
public class TestChaser : MonoBehaviour
{
    public Transform target;
    public float speed = 5f;

    void Update()
    {
        if (target)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        }
    }
}
