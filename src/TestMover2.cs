/*
 * Inspector test of the same clamped heading that TestMover uses, without moving anything. Setting
 * apply turns oldDirection by turnBy degrees once. Every physics step re-clamps the heading to
 * within 75 degrees of world forward, takes its pitch from the transform, and draws debug lines
 * for the heading and the object's axes.
 */
using UnityEngine;

public class TestMover2 : MonoBehaviour
{
    Vector3 oldDirection;
    Vector3 newDirection;

    float turnAngle;
    float totalTurnAngle;

    /// <summary>
    /// Also on the context menu, so the heading and angles can be reset without restarting.
    /// </summary>
    [ContextMenu("Reset Values")]
    private void Start()
    {
        oldDirection = Vector3.forward;
        totalTurnAngle = turnAngle = 0;
    }


    /// <summary>
    /// Degrees turned per apply, at most one either way.
    /// </summary>
    [Range(-1, 1)]
    public float turnBy;
    public float calculatedAngle;

    public bool apply;

    void Update()
    {
        if(apply)
        {
            TurnBy(turnBy);
            apply = false;
        }

        Debug.DrawLine(transform.position, transform.position + oldDirection, Color.red);
    }

    private void FixedUpdate()
    {
        CalculateOldTurn(); 
        CalculateNewTurn();
    }

    void CalculateNewTurn()
    {
        // Green is the heading flattened onto the object's plane; Cross(up, forward) yields the
        // object's right axis, drawn in blue along with its up.
        Vector3 projectedDirection = Vector3.ProjectOnPlane(oldDirection, transform.up);
        projectedDirection.Normalize();
        Debug.DrawLine(transform.position, transform.position + projectedDirection * 0.75f, Color.green);

        Vector3 boatRight = Vector3.Cross(transform.up, transform.forward);

        Debug.DrawLine(transform.position, transform.position + boatRight * 0.75f, Color.blue);

        Debug.DrawLine(transform.position, transform.position + transform.up * 0.5f, Color.blue);
    }

    void CalculateOldTurn()
    {
        Quaternion q = Quaternion.LookRotation(oldDirection);
        Vector3 angles = q.eulerAngles;
        // Yaw above 180 is the left side: 200 clamps to 285 and 100 clamps to 75.
        if (angles.y > 180)
        {
            angles.y = Mathf.Clamp(angles.y, 360 - _halfTurnDegrees, 360);
        }
        else
        {
            angles.y = Mathf.Clamp(angles.y, 0, _halfTurnDegrees);
        }

        angles.x = transform.eulerAngles.x;
        q.eulerAngles = angles;

        oldDirection =  q * Vector3.forward;
    }

    float _halfTurnDegrees = 75;

    public void TurnBy(float amount)
    {
        oldDirection = Quaternion.Euler(0, amount, 0) * oldDirection;

        Quaternion q = Quaternion.LookRotation(oldDirection);
        Vector3 angles = q.eulerAngles;
        if (angles.y > 180)
        {
            angles.y = Mathf.Clamp(angles.y, 360 - _halfTurnDegrees, 360);
        }
        else
        {
            angles.y = Mathf.Clamp(angles.y, 0, _halfTurnDegrees);
        }

        angles.x = transform.eulerAngles.x;
        q.eulerAngles = angles;

        oldDirection = q * Vector3.forward;

        turnAngle = amount;
    }
}
