/*
 * Every physics step, copies the object's up and forward axes into inspector fields and, while
 * applyRot is set, rotates the rigidbody by rot degrees per second.
 */
using UnityEngine;

public class TestRotator : MonoBehaviour
{
    public Rigidbody rigidBody;
    public Vector3 rotationVector;
    [Range(-100.0f, 100.0f)]
    public float turnAngle;
    public ForceMode forceMode;

    public Vector3 boatDirection;

    public float rotateSpeed = 360;

    [Header("PRINTS")]
    public Vector3 printUp;
    public Vector3 printForward;

    public bool applyRot;
    public Vector3 rot;

    public bool applyTorque;
    public Vector3 torque;
    private void FixedUpdate()
    {
        printUp = transform.up;
        printForward = transform.forward;

        if(applyRot)
        {
            // Pre-multiplying turns about world axes; rot (0, 90, 0) with a 0.02 step turns 1.8
            // degrees per step.
            Quaternion q = Quaternion.Euler(rot * Time.fixedDeltaTime) * transform.rotation;
            rigidBody.MoveRotation(q);
        }

    }
}
