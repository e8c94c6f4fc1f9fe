/*
 * Keyboard-driven rigidbody test vehicle. Update collects the frame's input into force and steers
 * boatDirection, a heading kept within halfTurnDegrees of world forward. FixedUpdate pushes the
 * body with that force while grounded and turns the body toward the heading. Grounding comes from
 * counting trigger enters and exits. While airborne, VerticalOrient rebuilds the heading from the
 * body's own facing and levels it.
 */
using UnityEngine;

public class TestMover : MonoBehaviour
{
    public Rigidbody body;
    public float forwardForce;

    public float uprightTorque = 10;
    public ForceMode torqueMode = ForceMode.Acceleration;
    public float jumpForce = 300;

    public bool unlockTurn;

    public bool autoForward;

    public Vector3 force;

    public Renderer groundedRenderer;

    public Vector3 boatDirection;

    public float halfTurnDegrees = 75;
    public float rotationSpeed = 360;

    public Transform debugRoot;

    public float testAngle;
    public float clampedAngle;
    public float ratio;
    public float turnAngle;

    private void Start()
    {
        boatDirection = Vector3.forward;
    }

    private Quaternion currentRotation;
    public void Update()
    {
        // Force is rebuilt from input each frame; FixedUpdate uses whatever the last Update left.
        force = Vector3.zero;

        if(Input.GetKeyDown(KeyCode.W))
        {
            autoForward = !autoForward;
        }

        if(Input.GetKeyDown(KeyCode.Space))
        {
            if(isGrounded)
                Jump();
        }

        if(autoForward)
        {
            force = transform.forward;
        }
        else
        {
            // Only the up arrow checks grounding here; FixedUpdate still applies no force of
            // either sign while airborne.
            if (Input.GetKey(KeyCode.UpArrow))
            {
                if (isGrounded)
                    force += transform.forward;
            }
            else
            {
                if (Input.GetKey(KeyCode.DownArrow))
                {
                   force -= transform.forward;
                }
            }
        }

        if(Input.GetKey(KeyCode.LeftArrow))
        {
             TurnBy(-rotationSpeed * Time.deltaTime);
        }

        if(Input.GetKey(KeyCode.RightArrow))
        {
            TurnBy(rotationSpeed * Time.deltaTime);
        }
    }

    public void Jump()
    {
        body.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
    }

    public virtual void TurnBy(float angle)
    {
        // Rotates the heading about world up, then clamps its yaw; eulerAngles.y lies in 0 to 360,
        // so values above 180 are the left side. With 75 degrees, a yaw of 100 becomes 75, 200
        // becomes 285, and 300 is kept.
        boatDirection = Quaternion.Euler(0, angle, 0) * boatDirection;

        Quaternion q = Quaternion.LookRotation(boatDirection);
        Vector3 angles = q.eulerAngles;
        if(angles.y > 180)
        {
            angles.y = Mathf.Clamp(angles.y, 360- halfTurnDegrees, 360);
        }
        else
        {
            angles.y = Mathf.Clamp(angles.y, 0, halfTurnDegrees);
        }

        // Pitch is taken from the transform so the heading tilts with the body.
        angles.x = transform.eulerAngles.x;
        q.eulerAngles = angles;
        boatDirection = q * Vector3.forward;
    }

    public void FixedUpdate()
    {
        if (isGrounded)
        {
            // Force is scaled by fixedDeltaTime as well as forwardForce before being applied as
            // acceleration.
            body.AddForce((force * forwardForce) * Time.fixedDeltaTime, ForceMode.Acceleration);
        }

        TakeRotation();

        VerticalOrient();
    }

    public void VerticalOrient()
    {
        // Airborne only: a facing of 100 degrees with a 75 limit gives ratio 0.75, and slerping
        // 75% of the way from forward lands the heading at 75 degrees.
        if (!isGrounded)
        {
            boatDirection = body.rotation * Vector3.forward;
            boatDirection.y = 0;
            boatDirection.Normalize();
            testAngle = Vector3.SignedAngle(Vector3.forward, boatDirection, Vector3.up);
            clampedAngle = Mathf.Clamp(testAngle, -halfTurnDegrees, halfTurnDegrees);
            ratio = testAngle == 0 ? 1 : Mathf.Abs(clampedAngle / testAngle);
            Vector3 newBoatDirection = Vector3.Slerp(Vector3.forward, boatDirection, ratio);
            boatDirection = newBoatDirection;

            Quaternion q = Quaternion.LookRotation(boatDirection, Vector3.up);
            
            // Sets the transform rather than the body; inside FixedUpdate, Time.deltaTime returns
            // the fixed step.
            transform.rotation = Quaternion.RotateTowards(body.rotation, q, rotationSpeed * Time.deltaTime);
        }
    }

    public void TakeRotation()
    {
        // Flattens the heading onto the body's own plane so the turn keeps the current up, turning
        // at most rotationSpeed times fixedDeltaTime degrees per step.
        Vector3 projectedDirection = Vector3.ProjectOnPlane(boatDirection, transform.up);
        projectedDirection.Normalize();
        Quaternion q = Quaternion.LookRotation(projectedDirection, transform.up);
        Quaternion q2 = Quaternion.RotateTowards(body.rotation, q, rotationSpeed * Time.fixedDeltaTime);
        body.MoveRotation(q2);
    }

    /// <summary>
    /// Number of trigger overlaps currently active; every trigger counts, whatever the other
    /// collider is.
    /// </summary>
    public int collisionCount;

    public bool isGrounded;
    public void UpdateGrounded()
    {
        // Grounded while at least one overlap is active; the renderer shows blue when grounded and
        // yellow otherwise.
        isGrounded = collisionCount > 0;

        Color c = isGrounded ? Color.blue : Color.yellow;

        groundedRenderer.material.color = c;
    }

    public void OnTriggerEnter(Collider other)
    {
        collisionCount++;

        UpdateGrounded();
    }

    public void OnTriggerExit(Collider other)
    {
        collisionCount--;

        UpdateGrounded();
    }
}
