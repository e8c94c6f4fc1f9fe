using UnityEngine;

public class RemoveRotation : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Resets world rotation every frame, so the object keeps a fixed orientation however its
        // parent turns.
        transform.rotation = Quaternion.identity;
    }
}
