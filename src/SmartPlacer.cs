/*
 * Base for edit-mode placers whose content depends on a length set by their MapSlice.
 */
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;
using Lanretor.Recycler;

[ExecuteInEditMode]
public class SmartPlacer : MonoBehaviour
{
    public float length;
    private float lastLength;

    public virtual void UpdateLength ()
    {

    }

    protected virtual void ClearChildren ()
    {
        // Children are gathered first because destroying them while walking the transform changes
        // that sequence.
        List<GameObject> childrenToRemove = new List<GameObject>();

        foreach (Transform child in transform)
        {
            childrenToRemove.Add(child.gameObject);
        }

        childrenToRemove.ForEach(child => DestroyImmediate(child));
    }
}
