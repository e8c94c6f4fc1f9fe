/*
 * Write-only Value property that forwards any assigned string to the linked UI Text.
 */
using Stats;
using UnityEngine;
using UnityEngine.UI;

public class TextHelper : MonoBehaviour
{
    public Text text;

    public string Value
    {
        set
        {
            text.text = value;
        }
    }
}
