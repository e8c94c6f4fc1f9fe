/*
 * When a collider with a Splasher enters, spawns that Splasher's splash effect, spacing splashes
 * per splasher by spawnSpacing and optionally playing a plop sound. When a collider with an
 * enabled ExitSplasher leaves, spawns its exit effect and schedules recycling after one second.
 * Both effects take the other collider's X and Z with ySpawnPos as their height.
 */
using Lanretor.Recycler;
using UnityEngine;
using Common.Audio;

public class SplashEffect : MonoBehaviour
{
    public float ySpawnPos;

    public float spawnSpacing = 0.1f; // in seconds

    public virtual void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<Splasher>() != null)
        {
            var splasher = collider.GetComponent<Splasher>();
            // For example, with a spacing of 0.1 and the last spawn at 4.00 s, a touch at 4.05 s
            // is skipped and one at 4.11 s spawns.
            if (splasher.canSplash && splasher.lastSpawnTime + spawnSpacing < Time.time)
            {
                if (splasher.playSfx)
                {
                    AudioManager.Instance.PlaySFX(AudioId.WaterPlop);
                }

                // Stamped before spawning so the next entry is measured from this one.
                splasher.lastSpawnTime = Time.time;
                var effect = ObjectRecycler.Instance.Spawn(splasher.splashKey);
                var position = collider.transform.position;
                position.y = ySpawnPos;
                effect.transform.position = position;
            }
        }
    }

    public virtual void OnTriggerExit(Collider collider)
    {
        if (collider.GetComponent<ExitSplasher>() != null && collider.GetComponent<ExitSplasher>().exitSplash)
        {
            var handler = collider.GetComponent<ExitSplasher>();
            var effect = ObjectRecycler.Instance.Spawn(handler.exitSplashEffect);
            var position = collider.transform.position;
            position.y = ySpawnPos;
            effect.transform.position = position;

            // Recycle the effect after animating
            var recycler = effect.GetComponent<Recyclable>();
            recycler.DelayedRecycling(1f);
        }
    }

    public void ResetSplasher()
    {

    }
}
