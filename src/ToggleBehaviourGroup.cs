/*
 * Enables or disables a list of behaviours together. The list is filled in the Inspector, by
 * AddBehaviour, or by context menu commands that gather components from this object and its
 * children.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleBehaviourGroup : MonoBehaviour
{
    public string behaviourGroupName;

    public List<Behaviour> behaviours;

    public void Enable()
    {
        foreach (Behaviour behaviour in behaviours)
        {
            behaviour.enabled = true;
        }
    }

    public void Disable()
    {
        foreach (Behaviour behaviour in behaviours)
        {
            behaviour.enabled = false;
        }
    }

    public void AddBehaviour(Behaviour behaviour)
    {
        // Enable and Disable need a non-null list, so the list is created on the first add.
        if (behaviours != null)
        {
            behaviours.Add(behaviour);
        }
        else
        {
            behaviours = new List<Behaviour>();
            behaviours.Add(behaviour);
        }
    }

    [ContextMenu("Get Custom Buoyancy in Children")]
    public void GetCustomBuoyancy()
    {
        // Replaces the list rather than extending it, and skips inactive children by default.
        behaviours = new List<Behaviour>(GetComponentsInChildren<CustomBuoyancy>());
    }

    [ContextMenu("Get Animators in Children")]
    public void GetAllAnimators()
    {
        behaviours = new List<Behaviour>(GetComponentsInChildren<Animator>());
    }
}
