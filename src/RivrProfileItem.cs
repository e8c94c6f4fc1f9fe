/*
 * Base class for rows of the profile feed. SetTheme picks ThemeData for the stored level and turns
 * the comment colors into hex strings for rich text. SetCharacterName stores the name and portrait
 * that subclasses use, and SetRivrPost sets the localized caption.
 */
using Lanretor;
using RivrAPI;
using UnityEngine;
using UnityEngine.UI;

public class RivrProfileItem : MonoBehaviour
{
    [SerializeField]
    protected Text message;
    [SerializeField]
    protected Image image;
    [SerializeField]
    protected Image commentsContainer;

    protected Sprite sprite;

    [SerializeField]
    protected ThemeData themeData;

    [SerializeField]
    protected ThemeList themeList;

    protected string commenterColor;
    protected string commentColor;
    protected string characterName = string.Empty;
    
    public virtual void SetRivrPost(RivrPost rivrPost, int index)
    {
        message.text = Localizer.GetText("rivr.captions." + rivrPost.msg);
    }

    public virtual void SetTheme(RivrData rivrData)
    {
        themeData = themeList.GetThemeForLevel(rivrData.U.T);

        commentsContainer.color = themeData.commentBackgroundColor;
        message.color = themeData.pictureCaptionColor;

        // ToHtmlStringRGBA gives eight hex digits without a leading '#', e.g. opaque white is
        // "FFFFFFFF", which is why callers add the "#".
        commenterColor = ColorUtility.ToHtmlStringRGBA(themeData.commentNameColor);
        commentColor = ColorUtility.ToHtmlStringRGBA(themeData.commentMessageColor);
    }

    public virtual void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void SetCharacterName(string characterName, Sprite sprite)
    {
        this.characterName = characterName;
        this.sprite = sprite;
    }
}
