/*
 * Builds the intro row: SetRivrPost sets the row height to 300, formats the caption with the
 * character name in the commenter color and the post date as yyyy-MM-dd, and shows the portrait;
 * SetTheme only defers to the base.
 */
using Lanretor;
using Lanretor.Recycler;
using RivrAPI;
using UnityEngine;
using UnityEngine.UI;

public class RivrProfileIntroItem : RivrProfileItem
{
    public override void SetRivrPost(RivrPost rivrPost, int index)
    {
        base.SetRivrPost(rivrPost, index);

        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        size.y = 300f;
        GetComponent<RectTransform>().sizeDelta = size;
        message.text = Localizer.GetFormattedText("rivr.captions." + rivrPost.msg, "<color=#" + commenterColor + ">" + characterName + "</color>", rivrPost.GetDate().ToString("yyyy-MM-dd"));
        image.sprite = sprite;
    }

    public override void SetTheme(RivrData data)
    {
        base.SetTheme(data);
    }
}
