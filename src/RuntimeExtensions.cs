/*
 * Extension methods that destroy every child of a transform, either at the end of the frame or at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RuntimeExtensions
{
    public static void ClearAllChildren(this Transform trans)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in trans)
        {
            children.Add(child);
        }

        children.ForEach((child) =>
        {
            // Destroy is deferred, so the children stay under trans until the frame ends.
            GameObject.Destroy(child.gameObject);
        });
    }

    public static void ClearAllChildrenImmediate(this Transform trans)
    {
        // Children are copied into a list first, so destroying them at once doesn't change the
        // hierarchy being enumerated.
        List<Transform> children = new List<Transform>();

        foreach (Transform child in trans)
        {
            children.Add(child);
        }

        children.ForEach((child) =>
        {
            GameObject.DestroyImmediate(child.gameObject);
        });
    }
}
