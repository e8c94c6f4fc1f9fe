/*
 * Turns every collider in the list on or off together. The list must be assigned, even if it is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleColliderGroup : MonoBehaviour
{
    public List<Collider> colliders;

    public void Enable()
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = true;
        }
    }

    public void Disable()
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = false;
        }
    }
}
