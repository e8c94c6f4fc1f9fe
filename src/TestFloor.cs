/*
 * Drives a marker that chases the player along a path. Each frame it computes a ground point
 * behind the player and finds the matching point on the path. It then moves moveMarker toward that
 * path point, or toward the ground point itself while this object is in a collision. Start points
 * the TestChaser at moveMarker.
 */
using System;
using UnityEngine;

public class TestFloor : MonoBehaviour
{
    public bool isHit;

    public GameObject playerObject;
    public ChaserPath path;

    public Transform pathMarker;
    public Transform playerMarker;
    public Transform targetMarker;
    public Transform moveMarker;
    public float followSpeed = 10;

    public TestChaser test;

    [Range(0,1)]
    public float chaseProgress;
    public Vector2 backDistanceRange;

    private void Start()
    {
        targetMarker = pathMarker;
        test.target = moveMarker;
    }

    void Update()
    {

        Transform playerTransform = playerObject.transform;

        // Distance behind grows with chaseProgress: with range (2, 6) and progress 0.5 the point
        // is 4 units back along negative z.
        float distanceBack = Mathf.Lerp(backDistanceRange.x, backDistanceRange.y, chaseProgress);
        Vector3 projectedPoint = playerTransform.position - new Vector3(0, 0, distanceBack);
        projectedPoint.y = 0;

        //set player marker
        playerMarker.transform.position = projectedPoint;

        Vector3 pointOnPath = path.CalculatePoint(projectedPoint);
        
        pathMarker.transform.position = pointOnPath;

        Vector3 testPosition = moveMarker.transform.position;
        // The marker first snaps to the projected z and to y = 0, then moves at most followSpeed
        // times deltaTime toward the current target.
        testPosition.z = projectedPoint.z;
        testPosition.y = 0;
        moveMarker.transform.position = testPosition;
        moveMarker.transform.position = Vector3.MoveTowards(moveMarker.transform.position, targetMarker.transform.position, Time.deltaTime * followSpeed);
    }

    /// <summary>
    /// Any collision switches the target to the player marker; overlaps are not counted, so the
    /// first exit switches back to the path.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        isHit = true;

        targetMarker = playerMarker;
    }

    private void OnCollisionExit(Collision collision)
    {
        isHit = false;

        targetMarker = pathMarker;
    }
}
