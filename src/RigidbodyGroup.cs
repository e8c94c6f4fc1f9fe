using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rigidbodies of a ragdoll (this object's children unless set), switched together.
/// </summary>
public class RigidbodyGroup : MonoBehaviour
{
    public List<Rigidbody> bodies = new List<Rigidbody>();
    List<float> _masses;

    void Awake()
    {
        if (bodies.Count == 0)
        {
            bodies.AddRange(GetComponentsInChildren<Rigidbody>());
        }
        _masses = bodies.ConvertAll(b => b.mass);
    }

    public void SetColliders(bool isEnabled)
    {
        foreach (Rigidbody body in bodies)
        {
            foreach (Collider collider in body.GetComponents<Collider>())
            {
                collider.enabled = isEnabled;
            }
        }
    }

    public void SetKinematic(bool isKinematic)
    {
        bodies.ForEach(b => b.isKinematic = isKinematic);
    }

    public void SetGravity(bool useGravity)
    {
        bodies.ForEach(b => b.useGravity = useGravity);
    }

    /// <summary>
    /// Scales every body's mass from its starting mass by weight.
    /// </summary>
    public void SetWeights(float weight)
    {
        for (int i = 0; i < bodies.Count; i++)
        {
            bodies[i].mass = _masses[i] * weight;
        }
    }
}
