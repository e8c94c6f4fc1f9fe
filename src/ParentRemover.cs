using UnityEngine;

/// <summary>
/// Takes this object out of its parent (keeping its world pose) and puts it back where it was.
/// </summary>
public class ParentRemover : MonoBehaviour
{
    Transform _parent;
    Vector3 _localPosition;
    Quaternion _localRotation;

    public void RemoveFromParent()
    {
        _parent = transform.parent;
        _localPosition = transform.localPosition;
        _localRotation = transform.localRotation;
        transform.SetParent(null, true);
    }

    public void ReturnToParent()
    {
        transform.SetParent(_parent, false);
        transform.localPosition = _localPosition;
        transform.localRotation = _localRotation;
    }
}
