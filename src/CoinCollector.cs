/*
 * Pulls collectables that enter its trigger toward collectorRoot and cashes them in when they
 * arrive. OnTriggerEnter queues each new collectable once, reparents it under collectorRoot and
 * links it through its position copier to a trail spawned from ObjectRecycler. Update moves each
 * queued item toward the root's local origin and, on arrival, spawns its collect effect, credits
 * its coinValue to GameManager and returns it to the pool. Separately, DidTrick plays a scale
 * pulse on this object, which the magnet powerup replaces with a fixed scale.
 */
using System.Collections;
using System.Collections.Generic;
using Lanretor.Recycler;
using Lanretor.Util;
using UnityEngine;

public class CoinCollector : MonoBehaviour
{
    public Boat boat;
    public float rate;

    public Transform collectorRoot;

    public float threshold = 0.5f;
    public float collectSpeed = 25f;

    private List<Collectable> _collectedQueue;
    private int _indexIterator;
    private bool magnetActive;

    private UnityEngine.Coroutine trickRoutine;
    
    void Start()
    {
        _collectedQueue = new List<Collectable>();
    }

    void OnTriggerEnter(Collider collider) {

        Collectable collectable = collider.GetComponent<Collectable>();
        if (collectable != null) {

            // The Contains check stops a collectable that enters again, or touches several
            // colliders, from being queued twice.
            if (!_collectedQueue.Contains(collectable)) {
                _collectedQueue.Add(collectable);

                collectable.transform.SetParent(collectorRoot);
                

                var trail = ObjectRecycler.Instance.Spawn(collectable.trailKey);
                trail.transform.SetParent(null);
                collectable.PositionCopier.target = trail.transform;
                collectable.PositionCopier.StartCopy();

            }
        }
    }
    
    void Update()
    {
        _indexIterator = 0;
        // The index advances only when the current item stays, because RemoveAt shifts the next
        // item into the same slot and advancing after a removal would skip it.
        while (_indexIterator < _collectedQueue.Count) {
            _collectedQueue[_indexIterator].transform.localPosition = Vector3.MoveTowards(
                _collectedQueue[_indexIterator].transform.localPosition, 
                Vector3.zero, 
                Time.deltaTime * collectSpeed);

            // Comparing squared lengths avoids a square root: with threshold 0.5, an item counts
            // as arrived once its local distance is below 0.5, that is, once its sqrMagnitude is
            // below 0.25.
            if (_collectedQueue[_indexIterator].transform.localPosition.sqrMagnitude < threshold * threshold) {
                _collectedQueue[_indexIterator].PositionCopier.StopCopy();

                var effect = ObjectRecycler.Instance.Spawn(_collectedQueue[_indexIterator].collectKey);
                effect.transform.position = _collectedQueue[_indexIterator].transform.transform.position;

                SingletonBehaviour<GameManager>.Instance.CollectCoin(_collectedQueue[_indexIterator].coinValue);

                _collectedQueue[_indexIterator].Recyclable.placer.Unhook();
                _collectedQueue[_indexIterator].Recyclable.Return();

                _collectedQueue.RemoveAt(_indexIterator);
            }
            else {
                _indexIterator++;
            }
        }
    }

    public void Clear() {

    }
    
    public void DidTrick(float duration, float scale, AnimationCurve curve) {
        // A new trick restarts the pulse from the beginning instead of running two pulses at once.
        if (trickRoutine != null) {
            StopCoroutine(trickRoutine);
            trickRoutine = null;
        }

        if (!magnetActive) {
            trickRoutine = StartCoroutine(TrickScale(duration, scale, curve));
        }
    }

    private System.Collections.IEnumerator TrickScale(float duration, float scale, AnimationCurve curve) {
        float progress = 0;
        while (progress < duration) {
            progress += Time.deltaTime;
            // The scale is 1 plus the curve value times scale; for example, a curve value of 0.5
            // with scale 0.4 gives 1.2 on all three axes.
            float effect = curve.Evaluate(progress / duration) * scale + 1;

            trickScaleHolder.x = effect;
            trickScaleHolder.y = effect;
            trickScaleHolder.z = effect;
            transform.localScale = trickScaleHolder;

            yield return null;
        }
    }

    private Vector3 trickScaleHolder = Vector3.one;

    public void ActivateMagnetPowerup(Vector3 scale) {
        transform.localScale = scale;
        magnetActive = true;

        // Any running pulse is stopped so that it cannot overwrite the magnet scale, and DidTrick
        // starts no new pulse while magnetActive is set.
        if (trickRoutine != null) {
            StopCoroutine(trickRoutine);
            trickRoutine = null;
        }
    }

    public void DeactivateMagnetPowerup() {
        transform.localScale = Vector3.one;
        magnetActive = false;
    }
}
