using Lanretor.Recycler;
using UnityEngine;

/// <summary>
/// Use this class to auto play a recycled particle.
/// </summary>
public class RecycledParticle : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Awake, or subscribing fails.
    /// </summary>
    public Recyclable recyclable;

    private void Awake()
    {
        recyclable.OnSpawnDelegate += OnParticleSpawn;
    }

    void OnDestroy()
    {
        recyclable.OnSpawnDelegate -= OnParticleSpawn;
    }

    /// <summary>
    /// Play the particle.
    /// </summary>
    void OnParticleSpawn()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
