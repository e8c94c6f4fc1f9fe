/*
 * Drives one UI element made of an image and a text: SetContent and SetColors fill them, and the
 * Check Sizes context menu fits the text rect to its preferred size.
 */
using UnityEngine;
using UnityEngine.UI;

public class RivrLayout : MonoBehaviour {
    public Image image;
    public Text text;
    public LayoutElement layoutElement;

    public bool preferredWidth;
    public bool preferredHeight;

    [ContextMenu("Check Sizes")]
    private void ResizeText() {
        // Axes whose flag is off keep their current sizeDelta value.
        Vector2 size = text.rectTransform.sizeDelta;

        if(preferredHeight) { size.y = text.preferredHeight; }
        if(preferredWidth) { size.x = text.preferredWidth; }

        text.rectTransform.sizeDelta = size;
    } //ResizeText

    public void SetContent(Sprite sprite, string content) {
        image.sprite = sprite;
        text.text = content;
    } //SetContent

    public void SetColors(Color imageColor, Color contentColor) {
        image.color = imageColor;
        text.color = contentColor;
    } //SetColors
} //RivrLayout
