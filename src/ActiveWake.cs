/*
 * Drives a procedural strip mesh whose rows each have a base vertex and a raised top vertex. Start
 * samples wakeCurve into both height arrays. Every repeatRate seconds, Update overwrites heights
 * with the sum of two sine waves, while workingHeights keeps the curve profile. UpdateMesh then
 * rewrites every vertex and UV each frame.
 */
using UnityEngine;

public class ActiveWake : MonoBehaviour
{
    float[] heights;
    float[] workingHeights;

    public int rows = 10;
    public float spacing = 0.1f;
    public float uvSpacing = 0.1f;

    public ProceduralStripMesh stripMesh;

    public AnimationCurve wakeCurve;

    public float lastRepeat;
    public float repeatRate;

    public float randomHeight;
    public float randomScale;
    public float randomSpacing;

    public float randomHeight2;
    public float randomScale2;
    public float randomSpacing2;

    public float maxHeight;
    float scale = 1;

    // Use this for initialization
    void Start()
    {
        stripMesh = new ProceduralStripMesh(rows);
        GetComponent<MeshFilter>().mesh = stripMesh.mesh;

        workingHeights = new float[rows];
        heights = new float[rows];

        // This local shadows the spacing field, so the curve is sampled evenly from 0 to 1; with
        // rows = 10 the step is 1/9 and the last row reads 1.0.
        float spacing = 1.0f / (rows - 1);

        for (int i = 0; i < rows; i++)
        {
            workingHeights[i] = heights[i] = wakeCurve.Evaluate(i * spacing);
        }
    }

    public void SetValue(float value)
    {
        scale = value;
    }

    void UpdateMesh()
    {
        for (int i = 0; i < workingHeights.Length; i++)
        {
            stripMesh.SetVertices(i * 2, new Vector3(0, 0, spacing * i));
            // The top height multiplies the curve profile, the SetValue scale, maxHeight and the
            // current wave value, so a zero in any of them flattens that row.
            stripMesh.SetVertices((i * 2) + 1, new Vector3(0, workingHeights[i] * scale * maxHeight * heights[i], spacing * i));
            stripMesh.SetUVs(i * 2, new Vector2(0, 1 - uvSpacing * i));
            stripMesh.SetUVs((i * 2) + 1, new Vector2(1, 1 - uvSpacing * i));
        }

        stripMesh.Rebuild();
    }

    void Update()
    {
        // This throttles the wave refresh to once per repeatRate seconds.
        if (lastRepeat + repeatRate < Time.time)
        {
            lastRepeat = Time.time;

            for (int i = 0; i < heights.Length; i++)
            {
                // Sin * 0.5 + 0.5 maps the wave into 0..1, so for positive heights cont1 stays
                // within 0..randomHeight.
                float cont1 = randomHeight * (Mathf.Sin((i * randomSpacing + Time.time) * randomScale) * 0.5f + 0.5f);
                float cont2 = randomHeight2 * (Mathf.Sin((i * randomSpacing2 + Time.time) * randomScale2) * 0.5f + 0.5f);
                heights[i] = cont1 + cont2;
            }
        }

        UpdateMesh();
    }
}
