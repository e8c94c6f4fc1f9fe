/*
 * Moves this object to one of two stored poses, picked by isLeft, either at once or eased over
 * frames. Position and rotation are applied in world space and scale in local space.
 */
using System.Collections;
using UnityEngine;

public class TransformSetter : MonoBehaviour
{
    [System.Serializable]
    public struct FaceDirection
    {
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 scale;
    }

    public FaceDirection leftDirection;
    public FaceDirection rightDirection;

    public bool isLeft;

    public void SetTransform()
    {
        if (isLeft)
        {
            Lerp(leftDirection);
        }
        else
        {
            Lerp(rightDirection);
        }
    }

    public void SetTransformAnimated(float damp = 0.2f)
    {
        // Each frame covers the fraction damp of the remaining gap. damp must be above zero or the
        // loop never ends.
        StartCoroutine(Lerp(damp));
    }

    IEnumerator Lerp(float damp = 0.2f)
    {
        if (isLeft)
        {
            yield return StartCoroutine(LerpRoutine(leftDirection, damp));

            yield break;
        }
        else
        {
            yield return StartCoroutine(LerpRoutine(rightDirection, damp));
        }
    }

    IEnumerator LerpRoutine(FaceDirection direction, float damp)
    {
        // Only position is tested. The final Lerp uses the default damp of 1, so rotation and
        // scale land exactly on the target even if they lag.
        while (Vector3.Distance(transform.position, direction.position) > 0.1f)
        {
            Lerp(direction, damp);

            yield return null;
        }

        Lerp(direction);
    }

    /// <summary>
    /// Slerp with t of 1 returns the target, so SetTransform jumps straight there. Vector3.Slerp
    /// treats positions as vectors from the origin, so the eased path curves rather than running
    /// straight.
    /// </summary>
    void Lerp(FaceDirection direction, float damp = 1f)
    {
        transform.position = Vector3.Slerp(transform.position, direction.position, damp);
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(direction.rotation), damp);
        transform.localScale = Vector3.Slerp(transform.localScale, direction.scale, damp);
    }
}
