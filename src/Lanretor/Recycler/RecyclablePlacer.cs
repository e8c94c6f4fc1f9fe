using UnityEngine;

namespace Lanretor.Recycler
{
    /// <summary>
    /// Puts one pooled object (key) at its own place when it starts, and gives it back on Return.
    /// </summary>
    public class RecyclablePlacer : MonoBehaviour
    {
        public string key;
        public GameObject instance;

        public virtual void Start()
        {
            Replace();
        }

        public virtual void Replace()
        {
            Return();
            instance = ObjectRecycler.Instance.Spawn(key);
            instance.transform.SetParent(transform, false);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            Recyclable recyclable = instance.GetComponent<Recyclable>();
            if (recyclable != null)
            {
                recyclable.placer = this;
            }
        }

        public void Return()
        {
            if (instance)
            {
                ObjectRecycler.Instance.Despawn(instance);
            }
            instance = null;
        }

        /// <summary>
        /// Forgets the placed object without giving it back.
        /// </summary>
        public void Unhook()
        {
            if (instance)
            {
                Recyclable recyclable = instance.GetComponent<Recyclable>();
                if (recyclable != null)
                {
                    recyclable.placer = null;
                }
            }
            instance = null;
        }
    }
}
