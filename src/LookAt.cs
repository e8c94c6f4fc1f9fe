using UnityEngine;

/// <summary>
/// Keeps this object turned toward lookTarget.
/// </summary>
public class LookAt : MonoBehaviour
{
    public Transform lookTarget;

    void LateUpdate()
    {
        if (lookTarget)
        {
            transform.LookAt(lookTarget);
        }
    }
}
