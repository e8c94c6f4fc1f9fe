/*
 * Builds a wake as a strip mesh behind a target, in edit mode as well as play mode. Every spacing
 * seconds it records the target's position as a new row, keeping at most maxRows rows with the
 * newest first. Each frame it rewrites the strip's vertices and UVs from those rows. Each row
 * becomes two vertices waveWidth either side of the point along its right vector, both flattened
 * to yHeight.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WakeMaker : MonoBehaviour
{
    public List<WakeData> points;
    public Transform target;

    float lastTime;

    public MeshFilter meshFilter;

    public ProceduralStripMesh mesh;

    [Range(0.01f, 0.5f)]
    public float waveWidth;

    public AnimationCurve curve;

    public int maxRows = 5;
    float lastHeight;
    public float spacing = 1f;

    public float yHeight = 0.1f;

    [Range(0, 10)]
    public float totalHeight = 10f;

    private Vector3 lastPoint;

    private int lastIndex;

    float waveStep = 0.1f;

    [ContextMenu("Create Mesh")]
    void CreateMesh()
    {
        mesh = new ProceduralStripMesh(maxRows);

        meshFilter.mesh = mesh.mesh;

        // For example, maxRows 5 gives 0.2, so the rows get V values of 1, 0.8, 0.6, 0.4 and 0.2.
        waveStep = 1f / maxRows;

        mesh.Rebuild();
    }

    // Use this for initialization
    void Start()
    {
        points = new List<WakeData>();

        lastTime = Time.time;

        CreateMesh();
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > (lastTime + spacing))
        {
            lastTime = Time.time;

            AddPoint(target.position, Vector3.right);
        }

        UpdateMesh();
    }

    void AddPoint(Vector3 point, Vector3 right)
    {
        // Drops the oldest row, at the end of the list, before inserting at the front, so the list
        // never exceeds the mesh's row count.
        if (points.Count > maxRows - 1)
        {
            points.RemoveAt(points.Count - 1);
        }

        points.Insert(0, new WakeData(point, right));
    }

    void UpdateMesh()
    {
        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];

            var left = point.point - (point.right * waveWidth);
            var right = point.point + (point.right * waveWidth);

            // Both edges sit at yHeight whatever the target's height.
            right.y = left.y = yHeight;

            // Row i fills vertices 2i and 2i+1, the pair the strip's triangles join to row i+1;
            // rows not yet recorded keep their earlier values, which are zero at first.
            mesh.SetVertices(i * 2, right);
            mesh.SetVertices(i * 2 + 1, left);

            mesh.SetUVs(i * 2, new Vector2(0, 1 - (waveStep * i)));
            mesh.SetUVs(i * 2 + 1, new Vector2(1, 1 - (waveStep * i)));
        }

        mesh.Rebuild();
    }

    void OnDrawGizmos()
    {
        foreach (var item in points)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(item.point - (item.right * waveWidth), 0.05f);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(item.point + (item.right * waveWidth), 0.05f);
        }
    }
}

[System.Serializable]
public class WakeData
{
    public Vector3 point;
    public Vector3 right;

    public WakeData(Vector3 point, Vector3 right)
    {
        this.point = point;
        this.right = right;
    }
}
