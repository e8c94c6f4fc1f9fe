/*
 * Scrolls the main texture offset of a set of materials at a constant speed and wraps it on each
 * axis by a chosen range. On Start, enable, disable and destroy, the offset goes back to zero and
 * is written to each material, so they aren't left mid-scroll.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    [SerializeField]
    private Material[] materials;

    [SerializeField]
    private Vector2 direction;

    [SerializeField]
    private Vector2 range;

    [SerializeField]
    private ClampMode clampX;

    [SerializeField]
    private ClampMode clampY;

    private Vector2 currentValue;

    private void OnEnable()
    {
        ResetMaterials();
    }

    private void OnDisable()
    {
        ResetMaterials();
    }

    private void OnDestroy()
    {
        ResetMaterials();
    }

    private void ResetMaterials()
    {
        currentValue = Vector2.zero;

        foreach (Material material in materials)
        {
            Vector2 val = material.GetTextureOffset("_MainTex");
            material.SetTextureOffset("_MainTex", currentValue);
        }
    }

    private void Start()
    {
        ResetMaterials();
    }

    private Vector2 ClampValue(Vector2 value)
    {
        if (clampX != ClampMode.None)
        {
            if (clampX == ClampMode.Greater && value.x > range.x)
            {
                // With range.x of 1 and a rightward scroll, 1.02 becomes 0.02, so the offset
                // wraps.
                value.x -= range.x;
            }
            else if (clampX == ClampMode.Less && value.x < range.x)
            {
                // With a negative range, such as -1, and a leftward scroll, -1.02 becomes -0.02.
                value.x -= range.x;
            }
        }

        if (clampY != ClampMode.None)
        {
            if (clampY == ClampMode.Greater && value.y > range.y)
            {
                value.y -= range.y;
            }
            else if (clampY == ClampMode.Less && value.y < range.y)
            {
                value.y -= range.y;
            }
        }

        return value;
    }

    void Update()
    {
        // direction is in offset units per second. Multiplying by frame time keeps the speed
        // independent of frame rate.
        currentValue += direction * Time.deltaTime;

        currentValue = ClampValue(currentValue);

        foreach (Material material in materials)
        {
            Vector2 val = material.GetTextureOffset("_MainTex");

            material.SetTextureOffset("_MainTex", currentValue);
        }
    }

    private enum ClampMode
    {
        None,
        Greater,
        Less
    }
}
