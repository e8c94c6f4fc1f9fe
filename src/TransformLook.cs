using UnityEngine;

/// <summary>
/// A camera look that follows its target like CameraLook and turns toward lookTarget by lookSpeed
/// of the remaining angle each update.
/// </summary>
[System.Serializable]
public class TransformLook : CameraLook
{
    public Transform lookTarget;
    public float lookSpeed;

    public TransformLook(Transform target, float lookSpeed, Vector3 lookPosition, float positionDuration, float duration = -1f)
        : base(lookPosition, positionDuration, duration)
    {
        lookTarget = target;
        this.lookSpeed = lookSpeed;
    }

    public override void UpdateLook(Transform cameraTransform, Transform targetTransform, bool instant = false)
    {
        base.UpdateLook(cameraTransform, targetTransform, instant);
        Vector3 direction = lookTarget.position - cameraTransform.position;
        if (direction.sqrMagnitude > 0f)
        {
            Quaternion look = Quaternion.LookRotation(direction);
            cameraTransform.rotation = instant ? look : Quaternion.Slerp(cameraTransform.rotation, look, lookSpeed);
        }
    }
}
