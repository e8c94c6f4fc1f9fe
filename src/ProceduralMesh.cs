/*
 * Holds vertex, UV and triangle-index arrays and copies them into a Unity Mesh on Rebuild.
 * ProceduralStripMesh sizes those arrays for a ladder of quads with two vertices per row and fills
 * the triangle indices once. Callers then set vertices and UVs by index and call Rebuild.
 */
using UnityEngine;

[System.Serializable]
public class ProceduralMesh
{
    public Mesh mesh;
    public Vector3[] vertices;
    public Vector2[] uvs;

    public int[] triangles;

    public ProceduralMesh()
    {
        mesh = new Mesh();
    }

    public virtual void Rebuild()
    {
        // Vertices are assigned before triangles because Unity rejects indices that point past the
        // current vertex count.
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }
}
[System.Serializable]
public class ProceduralStripMesh : ProceduralMesh
{
    public ProceduralStripMesh(int divisions)
    {
        // For example, 5 rows give 10 vertices and 4 quads, which is 24 indices.
        vertices = new Vector3[divisions * 2];
        uvs = new Vector2[divisions * 2];
        triangles = new int[(divisions - 1) * 6];

        for (int i = 1; i < divisions; i++)
        {
            // This equals 2*(i-1), the first vertex of row i-1; for i=1 it gives 0, and the quad
            // forms triangles (0,2,1) and (2,3,1) from vertices 0 to 3.
            int start = (i * 2) + 2 - 4;
            Debug.Log("start " + start + " to " + (start + 3));
            triangles[((i - 1)) * 6 + 0] = start;
            triangles[((i - 1)) * 6 + 1] = start + 2;
            triangles[((i - 1)) * 6 + 2] = start + 1;
            triangles[((i - 1)) * 6 + 3] = start + 2;
            triangles[((i - 1)) * 6 + 4] = start + 3;
            triangles[((i - 1)) * 6 + 5] = start + 1;
        }
    }

    public void SetUVs(int index, Vector2 uv)
    {
        uvs[index] = uv;
    }

    public void SetVertices(int index, Vector3 point)
    {
        vertices[index] = point;
    }
}
