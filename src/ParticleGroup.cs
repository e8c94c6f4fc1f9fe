/*
 * Starts or stops a set of ParticleSystems together. A flag makes a repeated Play or Stop call
 * return without doing anything.
 */
using UnityEngine;

public class ParticleGroup : MonoBehaviour
{
	public ParticleSystem[] particles;

	bool _isPlaying;
	public bool IsPlaying { get{ return _isPlaying; } }
	public bool IsStopped { get{ return !_isPlaying; } }

	public void Play()
	{
		if (IsPlaying) return;

		foreach(var particle in particles)
		{
			// A system that is already playing is stopped and cleared first, so every system
			// restarts from empty together.
			if (particle.isPlaying)
			{
				particle.Stop();
				particle.Clear();
			}

			particle.Play ();
		}

		_isPlaying = true;
	}

	public void Stop()
	{
		if (IsStopped) return;

		foreach(var particle in particles)
		{
			particle.Stop ();
		}

		_isPlaying = false;
	}
}
