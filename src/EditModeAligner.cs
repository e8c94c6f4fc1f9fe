using UnityEngine;

/// <summary>
/// Drops this object onto the first collider below it, offset by heightOffset.
/// </summary>
[ExecuteInEditMode]
public class EditModeAligner : MonoBehaviour
{
    public float heightOffset;
    public float castHeight = 50f;

    public void Align()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * castHeight, Vector3.down, out hit, castHeight * 2f))
        {
            Vector3 position = transform.position;
            position.y = hit.point.y + heightOffset;
            transform.position = position;
        }
    }
}
