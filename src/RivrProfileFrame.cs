/*
 * Shows one character's profile screen in the Rivr feed. On focus the post container is emptied,
 * and Refresh reloads that character's saved RivrData, fills the header, builds one row per stored
 * post and applies the level theme. Every frame, Update re-checks the boost state and, while
 * boosted, redraws the time left on the boost button. The play, upgrade and boost handlers first
 * check the GameManager's PostScreenshot mode, which replaces the normal action with resuming or
 * with an explanatory modal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lanretor.UI;
using Lanretor.UI.Effects;
using Lanretor.Util;
using UnityEngine.UI;
using NorriZo;
using UnityEngine.UI.Extensions;
using Lanretor;
using RivrAPI;

public class RivrProfileFrame : ScalingFrame
{
    /// <summary>
    /// Selects the entry that Refresh reads from the save data's RivrDic, the character list and
    /// the stored post lists; every button handler passes it on as well.
    /// </summary>
    public string characterKey = "default";

    // Prefabs
    public GameObject rivrProfileItemPrefab;
    public GameObject rivrProfileIntroPrefab;

    // Containers
    public Transform container;
    public Text title;
    public Outline titleOutline;
    public Image portraitImage;
    public Text followersCount;
    public Text followersLabel;
    public GameObject coinImage;
    public Image backgroundImage;
    public Image titleBanner;
    public Image landingImage;
    public ThemeList themeList;
    public Animator animator;
    public Image followersPanelBg;
    public Button boostButton;
    public Text boostText;
    public Outline boostTextOutline;
    public FollowersPanelTheme unboostedTheme;
    public FollowersPanelTheme boostedTheme;

    // Rivr Stuffs
    private RivrData rivrData;
    [SerializeField]
    private MessageBubble _boostBubble;

    // Cached stuffs
    public ImageHighlighter boostButtonHighlighter;
    public ImageHighlighter upgradesButtonHighlighter;

    void Start()
    {
        // Starts in the unboosted look; UpdateBoostPanel switches to the boosted look on the next
        // frame if the character is boosted.
        SetToNotBoosted();
    }

    protected override void Update()
    {
        base.Update();
        UpdateBoostPanel();
    }

    public override void DidPressAndroidBack()
    {
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public override void DidFocus()
    {
        base.DidFocus();
        // Refresh only adds rows to the container, so it is emptied first; otherwise each focus
        // would stack another copy of every post.
        container.ClearAllChildrenImmediate();
        Refresh();
    }

    public void Refresh()
    {
        Vector2 size = GetComponent<RectTransform>().sizeDelta;
        // Resets the frame's height to 640 on every refresh, keeping its width.
        size.y = 640f;
        GetComponent<RectTransform>().sizeDelta = size;

        rivrData = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic[characterKey];
        Characters.CharacterData characterData = GameDataManager.Instance.CharacterList.CharacterDataForKey(characterKey);

        string fullName = Localizer.GetText(Localizer.GetCharacterTitleKey(characterData.key + ".default"));
        title.text = fullName;

        portraitImage.sprite = characterData.portrait;
        // "n0" formats with the current culture's group separators and no decimals, e.g. 1234567
        // becomes "1,234,567" under an English culture.
        followersCount.text = "" + rivrData.F.ToString("n0");

        List<RivrPost> rivrPostList = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.LocalSettings.GetRivrPostListForKey(characterKey);
        List<RivrPost> rivrPostListSorted = new List<RivrPost>(rivrPostList);

        int index = 0;
        // Walks from the last stored post to the first, so the last one is built first and gets
        // index 0; for stored posts [A, B, C] the rows are C at 0, B at 1, A at 2.
        for (int i = rivrPostListSorted.Count; i > 0; i--)
        {
            RivrPost rivrPost = rivrPostListSorted[i - 1];
            GameObject profileItem;
            if (rivrPost.isIntro)
            {
                profileItem = Instantiate(rivrProfileIntroPrefab, container);
            }
            else
            {
                profileItem = Instantiate(rivrProfileItemPrefab, container);
            }

            RivrProfileItem rivrProfileItem = profileItem.GetComponent<RivrProfileItem>();
            // SetTheme runs before SetRivrPost because the comment and emote rows built there use
            // the colors SetTheme computes, and the portrait set here is the image fallback.
            rivrProfileItem.SetCharacterName(fullName, characterData.portrait);
            rivrProfileItem.SetTheme(rivrData);
            rivrProfileItem.SetRivrPost(rivrPost, index++);
        }

        UpdateTheme();

        DidLoadFrameDelayed();
        UpdateIPhoneXUI();

        RefreshUpgradesButtonHighlight();
    }

    public void FrameDidAppear()
    {
    }

    private void RefreshUpgradesButtonHighlight()
    {
        if (upgradesButtonHighlighter == null) return;

        int result = SingletonBehaviour<RivrDataManager>.Instance.GetAffordableUpgrades(characterKey);
        if (result > 0)
        {
            upgradesButtonHighlighter.EnableHighlights();
        }
        else
        {
            upgradesButtonHighlighter.DisableHighlights();
        }
    }

    private void SetFollowersPanelTheme(FollowersPanelTheme theme)
    {
        followersPanelBg.sprite = theme.followersPanelSprite;
        followersCount.color = theme.followersCountColor;
        followersLabel.color = theme.followersLabelColor;
        boostButton.image.sprite = theme.boostButtonSprite;
        boostTextOutline.effectColor = theme.boostTextOutlineColor;
    }

    /// <summary>
    /// Runs every frame from Update; when the character is not boosted it leaves the panel
    /// untouched, so the unboosted look comes only from SetToNotBoosted.
    /// </summary>
    private void UpdateBoostPanel()
    {
        if (SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterBoosted(characterKey))
        {
            SetFollowersPanelTheme(boostedTheme);
            followersLabel.text = Localizer.GetText("rivr.profile.followers.boosted");
            // Seconds left in the boost: the last watched ad time plus one day, minus now,
            // truncated to whole seconds.
            int total = (int)SingletonBehaviour<PlayerDataManager>.Instance.GetLastWatchedAdDateForKey(characterKey).AddDays(1).Subtract(DateTime.Now).TotalSeconds;
            // Once the day has passed, the panel is put back into the unboosted state right away.
            if (total <= 0)
            {
                total = 0;
                SetToNotBoosted();
            }
            else
            {
                // total / 3600 is integer division, so Floor receives a whole number; for 5025
                // seconds this gives "01", and the lines below give "23" and "45", shown as
                // "01:23:45".
                string hr = (Mathf.Floor(total / 3600)).ToString("00");
                string min = ((total % 3600) / 60).ToString("00");
                string sec = ((total % 3600) % 60).ToString("00");
                // The hour part is dropped when it is zero, so 600 seconds left shows as "10:00".
                if (int.Parse(hr) > 0)
                {
                    boostText.text = hr + ":" + min + ":" + sec;
                }
                else
                {
                    boostText.text = min + ":" + sec;
                }

                // Disable boost button highlight
                if (boostButtonHighlighter != null)
                {
                    boostButtonHighlighter.DisableHighlights();
                }
            }
        }
    }

    /// <summary>
    /// Restores the unboosted look, label and boost caption, makes the button clickable and turns
    /// its highlight back on; called from Start and when a boost countdown runs out.
    /// </summary>
    private void SetToNotBoosted()
    {
        SetFollowersPanelTheme(unboostedTheme);
        followersLabel.text = Localizer.GetText("rivr.profile.followers.normal");
        boostButton.interactable = true;
        boostText.text = Localizer.GetText("rivr.profile.boost");

        if (boostButtonHighlighter != null)
        {
            boostButtonHighlighter.EnableHighlights();
        }
    }

    /// <summary>
    /// Picks the ThemeData for the level stored in rivrData.U.T and applies it to the background,
    /// title, banner and landing image.
    /// </summary>
    void UpdateTheme()
    {
        rivrData = SingletonBehaviour<PlayerDataManager>.Instance.SaveData.RivrDic[characterKey];
        ThemeData themeData = themeList.GetThemeForLevel(rivrData.U.T);
        if (themeData.backgroundSprite != null)
        {
            backgroundImage.color = Color.white;
            backgroundImage.sprite = themeData.backgroundSprite;
        }
        else
        {
            // Without a background sprite the image is made fully transparent, so the sprite it
            // already had is not shown.
            backgroundImage.color = new Color(1, 1, 1, 0);
        }

        title.color = themeData.characterNameColor;
        titleOutline.effectColor = themeData.characterNameStrokeColor;
        titleBanner.sprite = themeData.bannerSprite;

        landingImage.sprite = themeData.landingSprite;
    }

    public void DidPressPlay()
    {
        // In PostScreenshot mode Play only resumes; no character is selected and the game is not
        // reset.
        if (SingletonBehaviour<GameManager>.Instance.PostScreenshot)
        {
            SingletonBehaviour<GameManager>.Instance.ResumeAfterScreenshot();
        }
        else
        {
            SingletonBehaviour<PlayerDataManager>.Instance.SetSelectedCharacterKey(characterKey);

            SingletonBehaviour<GameManager>.Instance.ResetGame();
            RMAnalyticsHelper.OnCharacterSelected(characterKey, CharacterOrSkinSelectLocation.RivrSelection);
            (SingletonBehaviour<GameManager>.Instance as ChaserGameManager).ReloadCharacter();
            RMFrameManager.Instance.HideAll(true);
            SingletonBehaviour<GameManager>.Instance.PlayIntro();
        }
    }

    public void DidPressRivrUpgrade()
    {
        // Upgrades can't be opened in PostScreenshot mode; the modal's text key is the one for
        // upgrade gameplay.
        if (!SingletonBehaviour<GameManager>.Instance.PostScreenshot)
        {
            RMFrameManager.Instance.ShowRivrUpgrade(characterKey);

            // Analytics
            int upgradesAvailable = SingletonBehaviour<RivrDataManager>.Instance.GetAffordableUpgrades(characterKey);
            RMAnalyticsHelper.OnUIInteraction(UILocation.RivrUpgrades.ToString(), UILocation.RivrProfile, upgradesAvailable > 0, upgradesAvailable);
        }
        else
        {
            RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.upgradegameplay"), "Ok");
        }
    }

    public void DidPressBoost()
    {
        // Only an unboosted character can start a boost; while boosted, the press just shows a
        // come-back message in the bubble.
        if (!SingletonBehaviour<PlayerDataManager>.Instance.IsCharacterBoosted(characterKey))
        {
            if (!SingletonBehaviour<GameManager>.Instance.PostScreenshot)
            {
                RMFrameManager.Instance.ShowWatchAdFollowers(characterKey, rivrData.F);
            }
            else
            {
                RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.boostgameplay"), "Ok");
            }
        }
        else
        {
            _boostBubble.SetText(Localizer.GetText("message.comeback.boost"));
            _boostBubble.Show();
        }
    }
}

/// <summary>
/// Serializable so the boosted and unboosted looks can be set as fields in the Unity inspector;
/// SetFollowersPanelTheme reads all five members.
/// </summary>
[Serializable]
public class FollowersPanelTheme
{
    public Sprite followersPanelSprite;
    public Color followersCountColor;
    public Color followersLabelColor;

    public Sprite boostButtonSprite;
    public Color boostTextOutlineColor;
}
