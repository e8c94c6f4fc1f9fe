/*
 * Shows or hides one serialized overlay object by setting its active flag, so the highlight state
 * is whatever that object's activity is.
 */
using UnityEngine;

namespace Lanretor.UI.Effects
{
    /// <summary>Turns a button's highlight overlay on and off.</summary>
    public class ImageHighlighter : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector.
        /// </summary>
        [SerializeField] private GameObject highlight;

        public void EnableHighlights()
        {
            highlight.SetActive(true);
        }

        public void DisableHighlights()
        {
            highlight.SetActive(false);
        }
    }
}
