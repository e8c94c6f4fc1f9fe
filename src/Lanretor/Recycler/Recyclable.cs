using System;
using System.Collections;
using UnityEngine;

namespace Lanretor.Recycler
{
    /// <summary>
    /// A pooled object: tells its listeners when ObjectRecycler spawns or takes it back.
    /// </summary>
    public class Recyclable : MonoBehaviour
    {
        /// <summary>
        /// The placer that put this object in the world, or null.
        /// </summary>
        public RecyclablePlacer placer;

        public event Action OnSpawnDelegate;
        Action _onRecycle;
        Action _onSpawn;

        public void AddRecycleListener(Action listener)
        {
            _onRecycle += listener;
        }

        public void AddSpawnListener(Action listener)
        {
            _onSpawn += listener;
        }

        public void Return()
        {
            ObjectRecycler.Instance.Despawn(gameObject);
        }

        public void DelayedRecycling(float seconds)
        {
            StartCoroutine(ReturnAfter(seconds));
        }

        IEnumerator ReturnAfter(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Return();
        }

        internal void DidSpawn()
        {
            if (_onSpawn != null) _onSpawn();
            if (OnSpawnDelegate != null) OnSpawnDelegate();
        }

        internal void DidRecycle()
        {
            if (placer != null)
            {
                placer.Unhook();
            }
            if (_onRecycle != null) _onRecycle();
        }
    }
}
