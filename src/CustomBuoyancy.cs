using UnityEngine;

/// <summary>
/// Floats a rigidbody on the water plane at waterLevel: below it, an upward force of density times
/// its weight (RecalculateForces) and a damping of its velocity.
/// </summary>
public class CustomBuoyancy : MonoBehaviour
{
    public Rigidbody bouyancyRigidbody;
    public float waterLevel;
    public float density = 1.5f;
    public float damping = 1f;
    public float height = 1f;

    float _force;

    public void RecalculateForces()
    {
        _force = bouyancyRigidbody.mass * Physics.gravity.magnitude * density;
    }

    void FixedUpdate()
    {
        float depth = waterLevel - bouyancyRigidbody.position.y;
        if (depth > 0f)
        {
            bouyancyRigidbody.AddForce(Vector3.up * _force * Mathf.Clamp01(depth / height), ForceMode.Force);
            bouyancyRigidbody.velocity = bouyancyRigidbody.velocity * Mathf.Max(0f, 1f - damping * Time.fixedDeltaTime);
        }
    }
}
