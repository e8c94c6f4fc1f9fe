/*
 * Builds and rebuilds one mesh with two strips along a polyline of points: one strip offsets each
 * point along its horizontal direction, the other along its vertical direction, each scaled by a
 * height and by an animation curve sampled in point order. Reset seeds three points and their
 * directions, then calls CreateMeshes, which creates the mesh and hands it to a child MeshFilter.
 * Update then rebuilds that same mesh in place every frame, in the editor as well. The points list
 * and both direction lists are index-aligned, and the add and remove helpers change all three
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[ExecuteInEditMode]
public class CornerMeshMaker : MonoBehaviour
{
    /// <summary>
    /// Path of the mesh; each entry yields one pair of vertices in each strip.
    /// </summary>
    public List<Vector3> points;

    [Range(0,1)]
    public float verticalHeight = 1.0f;
    /// <summary>
    /// Offset directions for the vertical strip, one per point; it must hold at least as many
    /// entries as points, or indexing throws.
    /// </summary>
    public List<EdgePoint> verticalNormals;
    public bool showVertical = true;
    /// <summary>
    /// Reverses the vertical strip's triangle winding, and so the side its recalculated normals
    /// face; by default the horizontal strip is flipped and this one is not.
    /// </summary>
    public bool flipVertical;

    /// <summary>
    /// Sampled at i / points.Count, so the last point samples at (n-1)/n and never at 1; with 3
    /// points the samples are 0, 1/3 and 2/3.
    /// </summary>
    public AnimationCurve verticalCurve;

    [Range(0, 1)]
    public float horizontalHeight = 1.0f;
    public List<EdgePoint> horizontalNormals;
    public bool flipHorizontal = true;
    public bool showHorizontal = true;

    public AnimationCurve horizontalCurve;

    public bool showShadow = true;

    public bool shouldValidate = true;

    public Mesh mesh;

    public MeshFilter meshFilter;

    public string filename;

    /// <summary>
    /// Rebuilds from the current fields each frame so inspector edits show at once; the mesh field
    /// must already be set by CreateMeshes.
    /// </summary>
    public void Update()
    {
        RecalculateMeshes();
    }

    public void Reset()
    {
        // Three points one unit apart along z; the loops below give each an up vertical direction
        // and an x horizontal direction.
        points = new List<Vector3>() { new Vector3(0,0,1), new Vector3(0, 0, 2), new Vector3(0, 0, 3) };


        verticalNormals = new List<EdgePoint>(points.Count);
        for(int i = 0; i < points.Count; i++)
        {
            verticalNormals.Add(new EdgePoint(new Vector3(0, 1, 0)));
        }

        horizontalNormals = new List<EdgePoint>(points.Count);
        for (int i = 0; i < points.Count; i++)
        {
            horizontalNormals.Add(new EdgePoint(new Vector3(1, 0, 0)));
        }

        CreateMeshes();
    }

    public void CreateMeshes()
    {
        // Uses the child filter whose GameObject is named "Mesh"; if several match, the last one
        // returned wins, and if none match the mesh is built but not shown.
        MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();

        foreach (var filter in filters)
        {
            if(filter.gameObject.name == "Mesh")
            {
                meshFilter = filter;
            }
        }

        // Despite its name, this one mesh carries both strips.
        mesh = NewMesh("Horizontal", points, horizontalNormals, horizontalHeight, horizontalCurve, flipHorizontal, verticalNormals, verticalHeight, verticalCurve, flipVertical);

        if(meshFilter != null)
        {
            meshFilter.mesh = mesh;
        }
    }

    private Mesh NewMesh(string name, List<Vector3> points, List<EdgePoint> horizontalDirection, float horizontalHeight, AnimationCurve horizontalCurve, bool flipHorizontal, List<EdgePoint> verticalDirection, float verticalHeight, AnimationCurve verticalCurve, bool flipVertical)
    {
        Mesh mesh = new Mesh();

        mesh.subMeshCount = 2;
        mesh.name = name;

        UpdateMesh(mesh, points, horizontalDirection, horizontalHeight, horizontalCurve, flipHorizontal, verticalDirection, verticalHeight, verticalCurve, flipVertical);

        return mesh;
    }

    public void RecalculateMeshes()
    {
        UpdateMesh(mesh, points, horizontalNormals, horizontalHeight, horizontalCurve, flipHorizontal, verticalNormals, verticalHeight, verticalCurve, flipVertical);
    }


    /// <summary>
    /// Joins the strips into one vertex list, horizontal vertices first and vertical ones appended,
    /// with the UVs appended in the same order so each UV stays with its vertex.
    /// </summary>
    private void UpdateMesh(Mesh mesh, List<Vector3> points, List<EdgePoint> horizontalDirection, float horizontalHeight, AnimationCurve horizontalCurve, bool flipHorizontal, List<EdgePoint> verticalDirection, float verticalHeight, AnimationCurve verticalCurve, bool flipVertical)
    {
        //calculate your verts
        List<Vector3> verticesH = new List<Vector3>();
        List<Vector3> verticesV = new List<Vector3>();
        List<Vector2> uvsH = new List<Vector2>();
        List<Vector2> uvsV = new List<Vector2>();

        List<int> triangles = new List<int>();

        UpdateMesh(verticesH, triangles, uvsH, points, horizontalDirection, horizontalHeight, horizontalCurve, flipHorizontal);

        List<int> triangles2 = new List<int>();
        // Passing uvBottom false maps this strip's offset edge to v = 1, while the horizontal
        // strip's maps to v = 0; both use v = 0.5 along the path itself.
        UpdateMesh(verticesV, triangles2, uvsV, points, verticalDirection, verticalHeight, verticalCurve, flipVertical, false);

        //fix triangles
        int vOffset = verticesH.Count;
        // Vertical triangles were numbered from zero, so they are shifted past the horizontal
        // vertices; with 3 points the horizontal strip has 6 vertices, so vertical index 0 becomes
        // 6.
        for(int i = 0; i < triangles2.Count; i ++)
        {
            triangles2[i] += vOffset;
        }

        verticesH.AddRange(verticesV);
        // Cleared first, so fewer vertices than the old triangles reference are accepted.
        mesh.Clear();
        mesh.vertices = verticesH.ToArray();
        mesh.subMeshCount = 1;
        List<int> totalTriangles = new List<int>();
        totalTriangles.AddRange(triangles);
        totalTriangles.AddRange(triangles2);
        mesh.subMeshCount = 2;
        mesh.triangles = totalTriangles.ToArray();

        uvsH.AddRange(uvsV);
        mesh.uv = uvsH.ToArray();

        // Normals follow the final winding, so the flip flags decide which side each strip faces.
        mesh.RecalculateNormals();
    }

    /// <summary>
    /// Fills one strip with two vertices per point (the point, then its offset), a quad per
    /// neighbouring pair, and a UV pair per point whose U grows with distance along the offset
    /// edge.
    /// </summary>
    private void UpdateMesh(List<Vector3> vertices, List<int> triangles, List<Vector2> uvs, List<Vector3> points, List<EdgePoint> direction, float height, AnimationCurve curve, bool flipnormals, bool uvBottom = true)
    {
        for (int i = 0; i < points.Count; i++)
        {
            //calculate your vertex upper
            float scale = curve.Evaluate(i / (float)points.Count);
            // The offset length is height times the curve value times the direction's own length,
            // so unnormalized directions stretch the strip.
            AddTerrainPoint(points[i], points[i] + (direction[i].point * height * scale), vertices, triangles, flipnormals);
        }

        // Length of the offset edge, summed over consecutive offset points, used to spread U
        // across the strip.
        float totalTriDistance = 0;
        for (int i = 1; i < points.Count; i++)
        {
            float scale1 = curve.Evaluate(i / (float)points.Count);
            float scale0 = curve.Evaluate((i - 1) / (float)points.Count);
            totalTriDistance += Vector3.Distance((points[i] + (direction[i].point * height * scale1)), (points[i - 1] + (direction[i - 1].point * height * scale0)));
        }
        float prevU = 0;
        float bottomV = 0;
        float topV = 0.5f;

        if(!uvBottom)
        {
            bottomV = 1;
            topV = 0.5f;
        }
        for (int i = 0; i < points.Count; i++)
        {
            //calculate your uvs per point
            if (i > 0)
            {
                float scale1 = curve.Evaluate(i / (float)points.Count);
                float scale0 = curve.Evaluate((i - 1) / (float)points.Count);
                float triDistance = Vector3.Distance((points[i] + (direction[i].point * height * scale1)), (points[i - 1] + (direction[i - 1].point * height * scale0)));
                // U advances by this segment's share of the edge length, but the divisor is at
                // least 1: two 0.25 segments (total 0.5) give U of 0, 0.25, 0.5, while two 2-unit
                // segments give 0, 0.5, 1.
                float currU = Mathf.Max(triDistance / Mathf.Max(totalTriDistance, 1f), 0);
                float newU = Mathf.Clamp(prevU + currU, 0, 1);

                // The first UV goes to the path vertex and the second to the offset vertex,
                // matching the order AddTerrainPoint appends them.
                uvs.Add(new Vector2(newU, topV));
                uvs.Add(new Vector2(newU, bottomV));
                prevU = newU;
            }
            else
            {
                uvs.Add(new Vector2(0, topV));
                uvs.Add(new Vector2(0, bottomV));
                prevU = 0;
            }
        }
    }

    private void AddTerrainPoint(Vector3 lowerPoint, Vector3 upperPoint, List<Vector3> vertices, List<int> triangles, bool flipNormals)
    {
        vertices.Add(lowerPoint);
        vertices.Add(upperPoint);
        if (vertices.Count >= 4)
        {
            // Previous pair is index and index+1, new pair index+2 and index+3; after the second
            // point, 4 vertices give index 0 and, unflipped, triangles 0,1,2 and 1,3,2.
            int index = (vertices.Count) - 4;

            if(flipNormals)
            {
                triangles.Add(index + 0);
                triangles.Add(index + 2);
                triangles.Add(index + 1);

                triangles.Add(index + 2);
                triangles.Add(index + 3);
                triangles.Add(index + 1);
            }
            else
            {
                triangles.Add(index + 0);
                triangles.Add(index + 1);
                triangles.Add(index + 2);

                triangles.Add(index + 1);
                triangles.Add(index + 3);
                triangles.Add(index + 2);
            }
        }
    }

    public void OnValidate()
    {
    }

    /// <summary>
    /// Makes each direction unit length so only height and curve set the offset distance; a zero
    /// vector stays zero.
    /// </summary>
    public void ValidateAllPoints()
    {
        for(int i = 0; i < verticalNormals.Count; i ++)
        {
            verticalNormals[i].point = verticalNormals[i].point.normalized;
        }
        for(int i = 0; i < horizontalNormals.Count; i ++)
        {
            horizontalNormals[i].point = horizontalNormals[i].point.normalized;
        }
    }

    public void RemoveLast()
    {
        // RemovePoint takes a one-based position, so passing Count removes the last entry.
        RemovePoint(points.Count);
    }

    public void RemovePoint(int index)
    {
        // Accepts positions 1 to Count only; the same entry leaves all three lists so they stay
        // aligned.
        if(index > 0 && index-1 < points.Count)
        {
            points.RemoveAt(index-1);
            verticalNormals.RemoveAt(index - 1);
            horizontalNormals.RemoveAt(index - 1);
        }
    }

    public void AddAtEnd()
    {
        // An index equal to Count always takes the append branch.
        AddPoint(points.Count);
    }

    public void AddPoint(int index)
    {
        // Unlike RemovePoint, the index here is zero-based; an index inside the list inserts a
        // point at the origin, and one at or past the end appends an extrapolated point.
        if(points.Count > index)
        {
            points.Insert(index, new Vector3(0,0,0));
            verticalNormals.Insert(index, new EdgePoint(new Vector3(0,1,0)));
            horizontalNormals.Insert(index, new EdgePoint(new Vector3(1, 0, 0)));
        }
        else
        {
            Vector3 projectedNewPoint = Vector3.zero;

            //if we have at least 2 points we can predict the next point and situate it based off of that
            if (points.Count > 1)
            {
                // Continues the last segment: last plus (last minus previous), so (0,0,2) then
                // (0,0,3) gives (0,0,4).
                projectedNewPoint = points[points.Count - 1] - points[points.Count - 2];
                projectedNewPoint += points[points.Count - 1];
            }
            //if we have 1 point then we can create a new point 1 unit away
            else if (points.Count == 1)
            {
                // This is (1,0,0) itself, not an offset from the existing point; with no points
                // the new point is the origin.
                projectedNewPoint = new Vector3(1, 0, 0);
            }

            points.Add(projectedNewPoint);
            verticalNormals.Add(new EdgePoint(new Vector3(0, 1, 0)));
            horizontalNormals.Add(new EdgePoint(new Vector3(1, 0, 0)));
        }
    }
}
/// <summary>
/// Serializable so the direction lists can be edited in the inspector and saved with the component.
/// </summary>
[Serializable]
public class EdgePoint
{
    public Vector3 point;
    public float scale;

   public EdgePoint(Vector3 point, float scale = 1)
    {
        this.point = point;
        this.scale = scale;
    }
}
