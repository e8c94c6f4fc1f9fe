using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>Shrinks a button while it is held and tells the owner about press and release.</summary>
public class ButtonAnimator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action onDownDelegate;
    public Action onUpDelegate;

    [SerializeField] private float pressedScale = 0.9f;

    public void OnPointerDown(PointerEventData eventData)
    {
        transform.localScale = Vector3.one * pressedScale;
        if (onDownDelegate != null)
        {
            onDownDelegate();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
        if (onUpDelegate != null)
        {
            onUpDelegate();
        }
    }
}
