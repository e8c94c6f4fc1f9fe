/*
 * Drives the curved-world bend from the player's z position as a chain of segments: each segment
 * eases the bend from the previous target to a new one over its animation distance, then holds it
 * over its pause distance. ResetValues must run first, seeding a segment at z 0 whose start and
 * target are both the default curve. Once z passes the end of a segment's pause, SetPosition
 * starts a new segment at that z with a random target.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;

public class MapCurveAnimator : MonoBehaviour
{
    [SerializeField]
    private CurvedWorld_Controller controller;

    [SerializeField]
    private Vector2 xRange;

    [SerializeField]
    private Vector2 yRange;

    [SerializeField]
    private Vector3 defaultCurve;

    private float currentPosition;

    private CurveAnimItem nextAnim;
    private Vector3 prevCurve;

    /// <summary>
    /// X and y are drawn from their ranges (min first); z is always 0.
    /// </summary>
    private Vector3 RandomCurve ()
    {
        return new Vector3(
            Random.Range(xRange.x, xRange.y), 
            Random.Range(yRange.x, yRange.y), 0);
    }

    private void SetCurve (Vector3 curve)
    {
        controller.SetBend(curve);
    }

    public void ResetValues ()
    {
        currentPosition = 0;
        nextAnim = new CurveAnimItem(currentPosition, defaultCurve, 40, 60);
        prevCurve = defaultCurve;
        SetCurve(defaultCurve);
    }

    public void SetPosition (float zPos)
    {
        currentPosition = zPos;
        if(currentPosition > nextAnim.StartPosition + nextAnim.AnimDistance + nextAnim.PauseDistance)
        {
            prevCurve = nextAnim.Curve;
            nextAnim = new CurveAnimItem(currentPosition, RandomCurve(), 100, 100);
        }
        if(currentPosition < nextAnim.StartPosition + nextAnim.AnimDistance)
        {
            // Progress is distance into the segment times the reciprocal of its length: start 200,
            // z 250 and animation 100 give t = 0.5, halfway between the curves.
            float t = currentPosition - nextAnim.StartPosition;
            t *= nextAnim.Ratio;
            SetCurve(Vector3.Lerp(prevCurve, nextAnim.Curve, t));
        }

    }
}

[System.Serializable]
public struct CurveAnimItem
{
    private Vector3 curve;
    private float startPosition;
    private float animDistance;
    private float pauseDistance;
    private float ratio;

    public CurveAnimItem(float start, Vector3 curve, float anim, float pause)
    {
        this.startPosition = start;
        this.curve = curve;
        this.animDistance = anim;
        this.pauseDistance = pause;
        // A non-positive animation distance gives ratio 0, so the bend stays at the previous
        // curve.
        this.ratio = (anim > 0) ? 1f / anim : 0;
    }
    public Vector3 Curve
    {
        get
        {
            return this.curve;
        }
    }

    public float StartPosition
    {
        get
        {
            return this.startPosition;
        }
    }

    public float AnimDistance
    {
        get
        {
            return this.animDistance;
        }
    }

    public float PauseDistance
    {
        get
        {
            return this.pauseDistance;
        }
    }

    public float Ratio
    {
        get
        {
            return this.ratio;
        }
    }
}
