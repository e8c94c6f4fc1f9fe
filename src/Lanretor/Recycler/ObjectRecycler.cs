/*
 * Keeps a stack of inactive copies per name and reuses them before instantiating new ones. Spawn
 * pops from the stack under the key, or instantiates the matching prefab and names the copy after
 * the key. Despawn files each copy by that name, so it returns to the pool it came from. Attached
 * Recyclable components are told after spawning and before deactivation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lanretor.Recycler
{
    /// <summary>
    /// Pools copies of its prefabs by prefab name. Spawn hands out an active copy at the scene
    /// root; Despawn deactivates it and keeps it under this object for the next Spawn.
    /// </summary>
    public class ObjectRecycler : MonoBehaviour
    {
        public List<GameObject> prefabs = new List<GameObject>();

        readonly Dictionary<string, Stack<GameObject>> _pools = new Dictionary<string, Stack<GameObject>>();
        static ObjectRecycler _instance;

        public static ObjectRecycler Instance
        {
            get
            {
                // Found by scene search and cached. A destroyed cached instance compares equal to
                // null, so the search runs again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<ObjectRecycler>();
                }
                return _instance;
            }
        }

        public GameObject FindPrefab(string key)
        {
            return prefabs.Find(p => p != null && p.name == key);
        }

        public GameObject Spawn(string key)
        {
            Stack<GameObject> pool;
            GameObject instance = null;
            if (_pools.TryGetValue(key, out pool))
            {
                // Copies destroyed while pooled compare equal to null, so they are popped and
                // skipped.
                while (pool.Count > 0 && instance == null)
                {
                    instance = pool.Pop();
                }
            }
            if (instance == null)
            {
                instance = Instantiate(FindPrefab(key));
                instance.name = key;
            }
            instance.transform.SetParent(null, false);
            instance.SetActive(true);
            Recyclable recyclable = instance.GetComponent<Recyclable>();
            if (recyclable != null)
            {
                recyclable.DidSpawn();
            }
            return instance;
        }

        public void Despawn(GameObject instance)
        {
            // An inactive object counts as already returned, so a second Despawn does not push it
            // twice.
            if (!instance.activeSelf)
            {
                return;
            }
            Recyclable recyclable = instance.GetComponent<Recyclable>();
            if (recyclable != null)
            {
                recyclable.DidRecycle();
            }
            instance.SetActive(false);
            instance.transform.SetParent(transform, false);
            Stack<GameObject> pool;
            if (!_pools.TryGetValue(instance.name, out pool))
            {
                pool = new Stack<GameObject>();
                _pools.Add(instance.name, pool);
            }
            pool.Push(instance);
        }
    }
}
