using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A polyline of points the shark may swim along within a map slice.
/// </summary>
public class ChaserPath : MonoBehaviour
{
    public List<Transform> points = new List<Transform>();

    /// <summary>
    /// The point on the path nearest to p; p itself when the path has no points.
    /// </summary>
    public Vector3 CalculatePoint(Vector3 p)
    {
        if (points.Count == 0)
        {
            return p;
        }
        Vector3 best = points[0].position;
        for (int i = 1; i < points.Count; i++)
        {
            Vector3 a = points[i - 1].position;
            Vector3 ab = points[i].position - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            Vector3 q = a + ab * t;
            if ((q - p).sqrMagnitude < (best - p).sqrMagnitude)
            {
                best = q;
            }
        }
        return best;
    }
}
