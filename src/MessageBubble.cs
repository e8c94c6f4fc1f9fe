using UnityEngine;
using UnityEngine.UI;

/// <summary>A short message that pops up and hides itself after a few seconds.</summary>
public class MessageBubble : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private float duration = 2f;

    public void SetText(string message)
    {
        text.text = message;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", duration);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
