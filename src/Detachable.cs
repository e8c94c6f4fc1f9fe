/*
 * Switches a detachable body between attached and detached modes. Detach turns on colliders and
 * non-kinematic physics in the optional rigidbody group, enables the on-detach toggles and
 * disables the on-attach ones, then unparents through each ParentRemover. Reattach does the
 * reverse, also zeroing the group's weights, then returns each remover to its parent. Forces and
 * torque go to the root rigidbody.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Basic class for detachables, given a rigidbody it can apply
/// the arrow force.
/// </summary>
public class Detachable : MonoBehaviour
{
    //Root
    public Rigidbody root;

    //The optional group
    public RigidbodyGroup group;

    public ToggleBehaviourGroup onDetachGroup;
    public ToggleBehaviourGroup onAttachGroup;

    public ToggleColliderGroup onDetachColliderGroup;
    public ToggleColliderGroup onAttachColliderGroup;

    public List<ParentRemover> removeFromParents; //Holds reference to which object needs to be detached.

    public float rootWeight = 1f;

    public virtual void ApplyForce(Vector3 force, ForceMode forceMode)
    {
        root.AddForce(force, forceMode);
        // Draws the force as a ray for two seconds, visible in the scene view; it has no effect on
        // the physics.
        Debug.DrawRay(root.transform.position, force, Color.blue, 2f);
    }

    public virtual void AddRotation(Vector3 magnitude, ForceMode forcemode)
    {
        root.AddRelativeTorque(magnitude, forcemode);
    }

    public virtual void Reattach()
    {
        // Each optional group is checked with Unity's object truth test, so an unassigned or
        // destroyed group is skipped.
        if(group) {
            group.SetColliders(false);
            group.SetKinematic(true);
            group.SetGravity(true);
            group.SetWeights(0);
        }

        if(onDetachGroup) {
            onDetachGroup.Disable();
        }

        if(onAttachGroup) {
            onAttachGroup.Enable();
        }

        if(onDetachColliderGroup) {
            onDetachColliderGroup.Disable();
        }

        if(onAttachColliderGroup) {
            onAttachColliderGroup.Enable();
        }

        ReturnToParent();
    }

    public virtual void Detach()
    {
        if(group) {
            group.SetColliders(true);
            group.SetKinematic(false);
            group.SetGravity(true);
        }

        if(onDetachGroup) {
            onDetachGroup.Enable();
        }

        if(onAttachGroup) {
            onAttachGroup.Disable();
        }

        if(onDetachColliderGroup) {
            onDetachColliderGroup.Enable();
        }

        if(onAttachColliderGroup) {
            onAttachColliderGroup.Disable();
        }

        RemoveFromParent();
    }

    public void AddParentRemover(ParentRemover remover) {
        if(removeFromParents != null) {
            removeFromParents.Add(remover);
        } else {
            removeFromParents = new List<ParentRemover>();
            removeFromParents.Add(remover);
        }
    }

    public void RemoveFromParent() {
        // removeFromParents must be non-null here. AddParentRemover creates the list on its first
        // add, but a list that was never set would throw in this loop.
        foreach (ParentRemover remover in removeFromParents)
        {
            remover.RemoveFromParent();
        }
    }

    public void ReturnToParent() {
        foreach (ParentRemover remover in removeFromParents)
        {
            remover.ReturnToParent();
        }
    }
}
