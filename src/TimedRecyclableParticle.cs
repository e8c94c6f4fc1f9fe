/*
 * Timed recyclable that also plays its ParticleSystem on spawn and stops it on recycle, after the
 * base timer logic runs.
 */
using UnityEngine;

public class TimedRecyclableParticle : TimedRecycle
{
    private ParticleSystem particles;

    protected override void Awake()
    {
        base.Awake();

        particles = GetComponent<ParticleSystem>();
    }

    protected override void DidRecycle()
    {
        base.DidRecycle();

        particles.Stop();
    }

    protected override void DidSpawn()
    {
        base.DidSpawn();

        particles.Play();
    }
}
