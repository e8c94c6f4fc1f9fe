// Stand-in for UnityEngine's UI module (Canvas, CanvasGroup): values only, nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }

    /// <summary>Its interactable flag is honoured by Selectable.IsInteractable (and so Button.Press).</summary>
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
