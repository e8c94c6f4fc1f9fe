using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Where a skin's accessory prefab is attached; holds at most one accessory.
    /// </summary>
    public class AccessoryPoint : MonoBehaviour
    {
        public AccessoryLocation accessoryLocation;

        GameObject _accessory;

        /// <summary>
        /// Replaces the current accessory with a copy of the prefab; a null prefab only clears.
        /// </summary>
        public void SetAccessoryData(GameObject prefab)
        {
            ClearPoint();
            if (prefab != null)
            {
                _accessory = Instantiate(prefab, transform);
            }
        }

        public void ClearPoint()
        {
            if (_accessory != null)
            {
                Destroy(_accessory);
            }
            _accessory = null;
        }
    }
}
