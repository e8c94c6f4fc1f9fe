/*
 * Despawns a pooled object a fixed time after each spawn. Awake hooks the Recyclable's spawn and
 * recycle events. Spawning starts a delay coroutine that hands the object back to ObjectRecycler,
 * and recycling stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanretor.Recycler;

[RequireComponent(typeof(Recyclable))]
public class TimedRecycle : MonoBehaviour
{
    public float lifeTime = 1f;

    private Recyclable recyclable;

    private Coroutine routine;

    private WaitForSeconds recycleCoroutineTimer;

    protected virtual void Awake()
    {
        recyclable = GetComponent<Recyclable>();

        recyclable.AddRecycleListener(DidRecycle);
        recyclable.AddSpawnListener(DidSpawn);

        // The wait is built once here, so changes to lifeTime after Awake have no effect.
        recycleCoroutineTimer = new WaitForSeconds(lifeTime);
    }

    protected virtual void DidRecycle()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
    }

    protected virtual void DidSpawn()
    {
        routine = StartCoroutine(DelayedRoutine());
    }

    private IEnumerator DelayedRoutine()
    {
        yield return recycleCoroutineTimer;

        Recycle();
    }

    private void Recycle()
    {
        ObjectRecycler.Instance.Despawn(gameObject);
    }
}
