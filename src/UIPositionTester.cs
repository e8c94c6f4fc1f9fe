/*
 * Context-menu checks that log this RectTransform's world position, or that position converted to
 * screen pixels through the parent Canvas's world camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPositionTester : MonoBehaviour
{
    [ContextMenu("Check Position")]
    public void RectPosition()
    {
        RectTransform rt = transform as RectTransform;
        Debug.Log(gameObject.name + " Worldpoint: " + rt.position);
    }

    [ContextMenu("Check Position WRT Camera")]
    public void RectPositionWRTCamera()
    {
        RectTransform rt = transform as RectTransform;

        Canvas c = rt.GetComponentInParent<Canvas>();

        Camera cam = c.worldCamera;

        // Converting to Vector2 drops the depth from the camera.
        Vector2 screenpoint = cam.WorldToScreenPoint(rt.position);


        Debug.Log(gameObject.name +" Screenpoint: "+ screenpoint);
    }
}
