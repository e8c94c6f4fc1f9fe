/*
 * Each physics step, moves target to this object's position. Target can be found by tag at Start,
 * and the step does nothing while target is null.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor.Util;
using Lanretor.Events;

public class PositionCopierFixed : MonoBehaviour
{
    public Transform target;
    public string tag;

    void Start()
    {
        if (target == null && tag.Length > 0)
        {
            target = GameObject.FindGameObjectWithTag(tag)?.transform;
        }
    }

    void FixedUpdate()
    {
        if (target != null)
        {
            target.position = transform.position;
        }        
    }
}
