/*
 * Fills the credits screen with rich text: localized role headings, each wrapped in a color tag,
 * with the people under each. It then sizes the scroll content to fit, and a double tap or Android
 * back closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanretor;
using Lanretor.UI;

public class CreditsFrame : Frame
{
    public Text creditsText;
    public ScrollRect scrollRect;
    public RectTransform contentRect;

    private float lastTapTime;
    private float doubleTapTime = 0.2f;

    private void Start()
    {
        creditsText.text = "\n\n<color=#f9d92b> " + Localizer.GetText("credits.title") + "</color>\n\n" +
           "<color=#f9d92b> " + Localizer.GetText("credits.leadgamedesigner") + "</color>\nAvery Quinn\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.gamedesigners") + "</color>\nBlake Morrow\nCasey Hollis\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.leadartists") + "</color>\nDana Whitfield\nElliot Park\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.environmentartist") + "</color>\nFrankie Dunmore\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.uiartist") + "</color>\nGale Pritchard\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.3dartist") + "</color>\nHarper Lowell\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.animators") + "</color>\nIndigo Vance\nJordan Ashby\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.additionalart") + "</color>\nKendall Rourke\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.leadprogrammer") + "</color>\nLogan Pierce\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.programmers") + "</color>\nMorgan Ellery\nNoel Kingsley\nCasey Hollis\nOakley Brandt\nParker Sloane\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.producer") + "</color>\nQuincy Marlow\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.sounddesigner") + "</color>\nReese Calloway\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.composers") + "</color>\nSawyer Holt\nReese Calloway\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.qatesters") + "</color>\nTaylor Wren\nUmber Fallon\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.marketing") + "</color>\nVal Hendry\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.businessdeveloper") + "</color>\nWinslow Grey\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.specialthanks") + "</color>\nXander Lyle\nYael Corbin\nZion Mercer\n" +
           "\n<color=#f9d92b> " + Localizer.GetText("credits.copyright") + "</color>";

        // Starts scrolled to the top, since 1 is the top in normalized vertical position.
        scrollRect.verticalNormalizedPosition = 1;

        // The content height is set to the text's preferred height so the ScrollRect can reach the
        // end of the list; the width is kept.
        Vector2 temp = contentRect.sizeDelta;
        temp.y = creditsText.preferredHeight;
        contentRect.sizeDelta = temp;
    }

    public void DidTap()
    {
        // Two taps less than doubleTapTime apart close the frame. Example: taps at 3.00 and 3.15
        // seconds close it, since 3.15 < 3.20; taps at 3.00 and 3.30 do not. lastTapTime updates
        // on every tap, so each tap can start a new pair.
        if (Time.time < lastTapTime + doubleTapTime)
        {
            DidPressBack();
        }

        lastTapTime = Time.time;
    }

    public override void DidPressBack()
    {
        base.DidPressBack();
        // After the base back handling, the frame manager hides this frame.
        RowanMcpaddles.RMFrameManager.Instance.HideCurrent();
    }

    public override void DidPressAndroidBack()
    {
        // Only the focused frame reacts to Android back.
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }
}
