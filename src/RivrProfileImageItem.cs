/*
 * Shows a photo post. SetRivrPost sets the caption through the base class, loads the photo from
 * the path the data manager returns for the post's img key, and spawns recycled rows for each like
 * type and each comment. The photo is read from disk by a coroutine; on success a sprite is
 * created and shown and sharing is enabled, and otherwise the character portrait is shown instead.
 * OnDestroy frees the created sprite and texture, and Reset hands spawned rows back to the
 * recycler.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Lanretor;
using Lanretor.Recycler;
using Lanretor.UI;
using Lanretor.Util;
using RivrAPI;
using UnityEngine;
using UnityEngine.UI;

public class RivrProfileImageItem : RivrProfileItem
{
    // Content
    public Image photoBg;

    public GameObject emoteContainer;
    public RectTransform emoteRoot;
    public RectTransform commentRoot;
    public List<GameObject> emoteList;
    public List<GameObject> commentList;

    public RivrUserList rivrUserList;

    [SerializeField]
    private CalvoniaButton _shareButton;
    [SerializeField]
    private CalvoniaItem topRight;
    [SerializeField]
    private CalvoniaItem botLeft;
    private string _fullImagePath;
    // The photo's sprite, made with its texture for this item alone in LoadImage.
    private Sprite _photoSprite;

    RivrPost rivrPost;
    
    int index;

    void Awake()
    {
        emoteList = new List<GameObject>();
        commentList = new List<GameObject>();
    }

    public void LoadImage()
    {
        _fullImagePath = SingletonBehaviour<RivrDataManager>.Instance.GetURLForIMGKey(rivrPost.img);
        // Share stays hidden until a texture has loaded.
        _shareButton.gameObject.SetActive(false);
        LoadTexture(_fullImagePath, (texture) =>
        {
            if (texture != null)
            {
                _shareButton.gameObject.SetActive(true);
                _photoSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
                SetImage(_photoSprite);
            }
            else
            {
                _shareButton.gameObject.SetActive(false);
                // Falls back to the portrait passed to SetCharacterName, which the frame calls
                // before SetRivrPost.
                image.sprite = sprite;
            }
        });
    }

    public override void SetRivrPost(RivrPost rivrPost, int index)
    {
        base.SetRivrPost(rivrPost, index);

        this.rivrPost = rivrPost;
        this.index = index;
        LoadImage();

        // One emote row per like type, showing that type's count; e.g. an entry with value 12
        // shows "12" beside the type's sprite.
        foreach (KeyValuePair<LikeType, int> entry in rivrPost.lks)
        {
            Sprite likeSprite = rivrUserList.GetLikeSpriteForType(entry.Key);
            AddEmote(likeSprite, entry.Value.ToString());
        }

        // Comments
        foreach (Comment comment in rivrPost.cmts)
        {
            Sprite profileSprite = rivrUserList.GetSpriteForKey(comment.nameKey);
            string nameKey = comment.nameKey;
            int messageKey = comment.messageKey;
            // Both texts come from keys built from the comment: "rivr.comments.<nameKey>.name" for
            // the commenter and "rivr.comments.<nameKey>.<messageKey>" for the message.
            AddComment(profileSprite, Localizer.GetText("rivr.comments." + nameKey + ".name"), Localizer.GetText("rivr.comments." + nameKey + "." + messageKey));
        }

        if (topRight != null)
        {
            // Keys embed the row index from the frame, e.g. index 3 gives
            // "rivr_image_3_top_right", so each row registers its buttons under distinct keys.
            topRight.itemKey = "rivr_image_" + index + "_top_right";
            topRight.RegisterButton();
        }

        if (botLeft != null)
        {
            botLeft.itemKey = "rivr_image_" + index + "_bot_left";
            botLeft.RegisterButton();
        }

        if (_shareButton != null)
        {
            _shareButton.buttonKey = "rivr_image_" + index + "_share";
            _shareButton.RegisterButton();
        }
    }

    void OnDestroy()
    {
        // The texture was created in LoadPNG for this item, so it is destroyed together with its
        // sprite.
        if (_photoSprite != null)
        {
            Destroy(_photoSprite.texture);
            Destroy(_photoSprite);
        }
    }

    public void LoadTexture(string filePath, System.Action<Texture2D> result)
    {
        StartCoroutine(LoadPNG(filePath, result));
    }

    /// <summary>
    /// Reads the whole file before the first yield, so the callback runs inside the StartCoroutine
    /// call, in the same frame; a missing file passes null to the callback.
    /// </summary>
    IEnumerator LoadPNG(string filePath, System.Action<Texture2D> result)
    {
        Texture2D tex = null;
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2, TextureFormat.RGBA4444, false);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }

        result(tex);

        yield return null;
    }

    public void AddEmote(Sprite sprite, string value)
    {
        GameObject emote = ObjectRecycler.Instance.Spawn("rivremote");
        RivrLayout emoteContent = emote.GetComponent<RivrLayout>();
        // Uses the themeData set by SetTheme, so the theme must be applied before posts are added.
        emoteContent.SetColors(Color.white, themeData.emotesCountColor);
        emoteContent.SetContent(sprite, value);

        emoteList.Add(emote);
        // SetParent keeps the world position by default, so the scale is reset to one and the
        // local z to zero so the row sits flat in the layout.
        emote.transform.SetParent(emoteRoot);
        emote.transform.localScale = Vector3.one;
        Vector3 anchoredPos = emote.transform.GetComponent<RectTransform>().anchoredPosition3D;
        anchoredPos.z = 0;
        emote.transform.GetComponent<RectTransform>().anchoredPosition3D = anchoredPos;
    }

    public void AddComment(Sprite sprite, string name, string comment)
    {
        GameObject commentObject = ObjectRecycler.Instance.Spawn("rivrcomment");
        RivrLayout commentContent = commentObject.GetComponent<RivrLayout>();
        commentContent.preferredHeight = true;
        // Wraps the name and the message in rich-text color tags using the hex strings from
        // SetTheme, e.g. opaque white names become "<color=#FFFFFFFF>name</color>".
        commentContent.SetContent(sprite, "<color=#" + commenterColor + ">" + name + "</color> <color=#" + commentColor + ">" + comment + "</color>");

        commentList.Add(commentObject);
        commentObject.transform.SetParent(commentRoot);
        commentObject.transform.localScale = Vector3.one;
        Vector3 anchoredPos = commentObject.transform.GetComponent<RectTransform>().anchoredPosition3D;
        anchoredPos.z = 0;
        commentObject.transform.GetComponent<RectTransform>().anchoredPosition3D = anchoredPos;
    }

    public void Reset()
    {
        // Each spawned row is returned to the recycler, and the lists are emptied so they no
        // longer hold returned objects.
        for (int i = 0; i < emoteList.Count; i++)
        {
            emoteList[i].GetComponent<Recyclable>().Return();
        }
        emoteList.Clear();

        for (int i = 0; i < commentList.Count; i++)
        {
            commentList[i].GetComponent<Recyclable>().Return();
        }
        commentList.Clear();
    }

    public void DidPressShare()
    {
        // Sharing needs the path that LoadImage resolved; before that, the press does nothing.
        if(_fullImagePath != null)
        {
            var shareTitle = Localizer.GetText("sharing.screenshot.title");
            var shareText = Localizer.GetText("sharing.screenshot.text");

            NativeShare.Share(shareText, _fullImagePath, shareTitle, "image/png");
            RMAnalyticsHelper.OnSocialMediaShared(new SocialMediaSharedData());
        }
        
    }
}
