/*
 * Runs the achievements, leaderboards and stats screen. Three tab handlers each turn on one of
 * three views and swap the tab button sprites, and the leaderboard tab splits again into friends
 * and global lists. Achievement rows are rebuilt from the StatManager's achievements whenever the
 * frame gains focus or a row reports a claim, and only the earliest unclaimed stage of each
 * prerequisite chain is kept. Leaderboard rows are rebuilt from LeaderboardManager's friend or
 * global entries, and each row gets a character picked from the player's ID. Facebook login events
 * are subscribed in Start and removed in OnDestroy; they report analytics and ask the game to
 * reload its data, while the Facebook button switches between login and logout prompts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

using Lanretor.Util;
using Lanretor.Events;
using Lanretor.Social;
using Lanretor.PlayFab;
using Lanretor.UI;

using Stats;
using Characters;

public class AchievementsFrame : ScalingFrame, IAchievementSource, ILeaderboardSource
{
    public Sprite activeTop;
    public Sprite activeBottom;
    public Sprite inactiveTop;
    public Sprite inactiveBottom;

    /// <summary>
    /// The medium sprite pair marks the achievements, leaderboards and stats tabs as selected or
    /// not. The small pair does the same for the friends and global toggle.
    /// </summary>
    [SerializeField]
    private CalvoniaButtonSpritesOutline activeSmallSprites;
    [SerializeField]
    private CalvoniaButtonSpritesOutline inactiveSmallSprites;
    [SerializeField]
    private CalvoniaButtonSpritesOutline activeMediumSprites;
    [SerializeField]
    private CalvoniaButtonSpritesOutline inactiveMediumSprites;
    [SerializeField]
    private CalvoniaButtonImage achievementsButton;
    [SerializeField]
    private CalvoniaButtonImage leaderButton;
    [SerializeField]
    private CalvoniaButtonImage statsButton;

    [SerializeField]
    private CalvoniaButtonImage friendsButton;
    [SerializeField]
    private CalvoniaButtonImage globalButton;

    public Image achievementsTop;
    public Image achievementsBottom;
    public Text achievementsText;
    public Outline achievementsOutline;

    public Image leaderTop;
    public Image leaderBottom;
    public Text leaderText;
    public Outline leaderOutline;

    public Image statsTop;
    public Image statsBottom;
    public Text statsText;
    public Outline statsOutline;

    public Image friendsTop;
    public Image friendsBottom;
    public Text friendsText;
    public Outline friendsOutline;

    public Image globalTop;
    public Image globalBottom;
    public Text globalText;
    public Outline globalOutline;


    [SerializeField]
    private GameObject achievementItemPrefab;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private Transform leaderBoardContainer;

    /// <summary>
    /// Rows currently shown. Each rebuild replaces this list, so DidPressAddProgress redraws only
    /// the live rows.
    /// </summary>
    List<AchievementsItem> achievementList;

    [SerializeField]
    private Transform achievementsView;
    [SerializeField]
    private Transform leaderboardsView;
    [SerializeField]
    private Transform statsView;

    public GameObject facebookButton;
    public Text facebookButtonText;

    [SerializeField]
    private ScrollRectAnimate _scrollRectAnimate;

    private void Start()
    {
        // The three Facebook handlers registered here are removed in OnDestroy, so any new
        // subscription added here needs a matching removal there.
        SingletonBehaviour<Stats.StatManager>.Instance.Trigger(Stats.StatTriggers.GetCharacter);
        SingletonBehaviour<EventManager>.Instance.AddListener<FBLoggedIn>(FBLoggedIn);
        SingletonBehaviour<EventManager>.Instance.AddListener<FBLoggedOut>(FBLoggedOut);
        SingletonBehaviour<EventManager>.Instance.AddListener<FBLoggedInError>(FBLoggedInError);
        // When already logged in the Facebook button starts hidden. Otherwise it keeps whatever
        // state the scene gave it.
        if (SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn)
        {
            facebookButton.gameObject.SetActive(false);
            facebookButtonText.text = Localizer.GetText("social.fb.logout");
        }
        // The animator is only fetched here, so DidPressBack depends on Start having run before
        // the first back press.
        this._animator = GetComponent<Animator>();
        this._scrollRectAnimate.ScrollUpAnimate();

        this.didPressBack = false;
    }

    public override void DidPressAndroidBack()
    {
        // Android back acts only while this frame has focus, and then runs the animated exit
        // below.
        if (isFocused)
        {
            base.DidPressAndroidBack();
            DidPressBack();
        }
    }

    public void OnDestroy()
    {
        EventManager evt = SingletonBehaviour<EventManager>.Instance;
        // Unregistering is skipped when no EventManager instance is returned, so teardown does not
        // dereference null.
        if (evt != null)
        {
            evt.RemoveListener<FBLoggedIn>(FBLoggedIn);
            evt.RemoveListener<FBLoggedOut>(FBLoggedOut);
            evt.RemoveListener<FBLoggedInError>(FBLoggedInError);
        }
    }

    public void DidPressAddProgress()
    {
        // Adds 5 to every achievement tally's tracker, then redraws the existing rows in place
        // without rebuilding them. Rows dropped by prerequisite filtering stay dropped until the
        // next rebuild.
        foreach (AchievementTally tally in SingletonBehaviour<StatManager>.Instance.AchievementTallies.Values)
        {
            tally.OnTrackerIncrement(5);
        }
        foreach (AchievementsItem item in achievementList)
        {
            item.SetUIValues();
        }
    }

    /// <summary>
    /// Set to true by the first back press and only reset in Start, so repeated presses during the
    /// exit animation are ignored.
    /// </summary>
    private bool didPressBack;

    private Animator _animator;
    public override void DidPressBack()
    {
        if (didPressBack)
        {
            return;
        }
        didPressBack = true;
        // Plays the exit animation and closes the frame 0.25 seconds later. Invoke finds the
        // method by its string name, so renaming BaseBack silently breaks the close.
        this._animator.SetTrigger("Exit");
        Invoke("BaseBack", 0.25f);
    }

    /// <summary>
    /// Invoking DidPressBack by name would run this override again and stop at the didPressBack
    /// guard. This wrapper reaches the base close directly.
    /// </summary>
    private void BaseBack()
    {
        base.DidPressBack();
    }

    public override void DidFocus()
    {
        base.DidFocus();
        // Rebuilds the rows each time the frame gains focus, so progress made elsewhere shows up
        // on return.
        RefreshAcheivementList();
    }

    public void DidPressAchievements()
    {
        // The achievements and stats tabs always hide the Facebook button. Only the leaderboard
        // views decide its visibility from the login state.
        facebookButton.gameObject.SetActive(false);
        facebookButtonText.text = Localizer.GetText("social.fb.logout");
        leaderboardsView.gameObject.SetActive(false);
        achievementsView.gameObject.SetActive(true);
        statsView.gameObject.SetActive(false);

        achievementsButton.SetSpriteOutline(activeMediumSprites);
        leaderButton.SetSpriteOutline(inactiveMediumSprites);
        statsButton.SetSpriteOutline(inactiveMediumSprites);
    }
    public void DidPressLeaderboards()
    {
        // DidPressFriends runs at the end of this method, sets the button again and loads the
        // friends list, so the leaderboard tab always opens on friends.
        if (this.isShowingFriends)
        {
            if (SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn)
            {
                facebookButton.gameObject.SetActive(false);
                facebookButtonText.text = Localizer.GetText("social.fb.logout");
            }
            else
            {
                facebookButton.gameObject.SetActive(true);
                facebookButtonText.text = Localizer.GetText("social.fb.login");
            }
        }
        leaderboardsView.gameObject.SetActive(true);
        achievementsView.gameObject.SetActive(false);
        statsView.gameObject.SetActive(false);

        achievementsButton.SetSpriteOutline(inactiveMediumSprites);
        leaderButton.SetSpriteOutline(activeMediumSprites);
        statsButton.SetSpriteOutline(inactiveMediumSprites);

        DidPressFriends();
    }
    public void DidPressStats()
    {
        facebookButton.gameObject.SetActive(false);
        facebookButtonText.text = Localizer.GetText("social.fb.logout");
        leaderboardsView.gameObject.SetActive(false);
        achievementsView.gameObject.SetActive(false);
        statsView.gameObject.SetActive(true);

        achievementsButton.SetSpriteOutline(inactiveMediumSprites);
        leaderButton.SetSpriteOutline(inactiveMediumSprites);
        statsButton.SetSpriteOutline(activeMediumSprites);
    }

    public void DidClaimAchievement()
    {
        // A full rebuild is needed because claiming one stage can reveal the next stage of its
        // chain.
        RefreshAcheivementList();
    }
    
    private void RefreshAcheivementList()
    {
        // Unity destroys these old rows at the end of the frame, while the new rows are added
        // right away.
        foreach (Transform child in container.transform)
        {
            Destroy(child.gameObject);
        }

        achievementList = new List<AchievementsItem>();

        // Keys are filtered in a separate list, so the dictionary's own key collection is never
        // changed while it is being iterated.
        List<string> achievementKeys = new List<string>(SingletonBehaviour<StatManager>.Instance.Achievements.Keys);
        foreach (string key in SingletonBehaviour<StatManager>.Instance.Achievements.Keys)
        {
            string preKey = SingletonBehaviour<StatManager>.Instance.Achievements[key].Prerequisite;
            // For an achievement whose prerequisite is a key, a claimed prerequisite drops the
            // prerequisite, and an unclaimed one drops the achievement itself. With chain A then B
            // (B's prerequisite is A), unclaimed A shows only A, and claimed A shows only B.
            // Achievements whose prerequisite is not a key are kept unless another achievement
            // removes them as its claimed prerequisite.
            if (SingletonBehaviour<StatManager>.Instance.Achievements.ContainsKey(preKey))
            {
                if (SingletonBehaviour<StatManager>.Instance.Achievements[preKey].RewardClaimed)
                {
                    if (achievementKeys.Contains(preKey))
                    {
                        achievementKeys.Remove(preKey);
                    }
                }
                else
                {
                    if (achievementKeys.Contains(key))
                    {
                        achievementKeys.Remove(key);
                    }
                }
            }
        }

        // Rows are created in the order the remaining keys had in the dictionary.
        foreach (string key in achievementKeys)
        {
            CreateAchievementItemFrame(SingletonBehaviour<StatManager>.Instance.Achievements[key]);
        }
    }
    private bool CreateAchievementItemFrame(Achievement achievement)
    {
        // The row is parented under container, added to achievementList, and given this frame as
        // delegate so that its claims call back into DidClaimAchievement.
        var itemToLoad = Instantiate(achievementItemPrefab, container);

        var itemScript = itemToLoad.GetComponent<AchievementsItem>();
        if (itemScript == null)
        {
            Debug.LogError("Failed to load AchievementsItem component", itemToLoad);
            return false;
        }

        achievementList.Add(itemScript);
        itemScript.itemDelegate = this;
        itemScript.Initialize(achievement);

        return false;
    }

    [SerializeField]
    private GameObject leaderboardItemPrefab;
    [SerializeField]
    private CharacterList characterList;
    private void RefreshLeaderboardList(bool friendsOnly = true)
    {
        // Rows are built only from lists the LeaderboardManager has already fetched; nothing is
        // requested here.
        RowanMcpaddles.RMFrameManager.Instance.ShowLoadingScreen();
        foreach (Transform child in leaderBoardContainer.transform)
        {
            Destroy(child.gameObject);
        }
        if (friendsOnly)
        {
            // DidPressLeaderboards reads isShowingFriends to choose how the Facebook button looks.
            isShowingFriends = true;
            foreach (PlayerLeaderboardEntry item in SingletonBehaviour<LeaderboardManager>.Instance.leaderboardListFriends)
            {
                // PlayFab leaderboard positions are zero-based, so Position 0 is shown as rank 1.
                CreateLeaderboardItemFrame(item.PlayFabId, item.StatValue, item.Position + 1, null, true);
            }
        } else
        {
            isShowingFriends = false;
            foreach (PlayerLeaderboardEntry item in SingletonBehaviour<LeaderboardManager>.Instance.leaderboardListGlobal)
            {
                CreateLeaderboardItemFrame(item.PlayFabId, item.StatValue, item.Position + 1, null, true);
            }
        }
        RowanMcpaddles.RMFrameManager.Instance.HideLoadingScreen();
    }
    /// <summary>
    /// When isPlayfabId is true, name is a PlayFab ID. Otherwise it is a display name, shown
    /// together with the optional Facebook score entry.
    /// </summary>
    private LeaderboardItem CreateLeaderboardItemFrame(string name, int score, int rank, PlayFabFacebookScore entry = null, bool isPlayfabId = false)
    {
        var itemToLoad = Instantiate(leaderboardItemPrefab, leaderBoardContainer);

        var itemScript = itemToLoad.GetComponent<LeaderboardItem>();
        if (itemScript == null)
        {
            Debug.LogError("Failed to load LeaderboardItem component", itemToLoad);
            return null;
        }
        itemScript.itemDelegate = this;
        if (isPlayfabId) 
        {
            // The character is picked by summing the character codes of the ID's first three
            // characters, modulo the number of characters. For example, 'A','1','B' give
            // 65+49+66=180, and with 8 characters the index is 180%8=4. IDs shorter than three
            // characters use index 0. The same ID gets the same character on every refresh, and
            // GetAll must return at least one entry.
            char[] keyValues = name.ToCharArray();
            int characterOff = 0;
            if (keyValues.Length >= 3)
            {
                for (var i = 0; i < 3; i++)
                {
                    characterOff += keyValues[i];
                }
            }
            CharacterData[] characterDatas = this.characterList.GetAll();
            CharacterData characterData = characterDatas[characterOff % characterDatas.Length];
            itemScript.InitializeWithPlayfabId(name, score, rank, characterData);
        }
        else
        {
            itemScript.InitializeWithName(name, score, rank, entry);
        }
        

        return itemScript;
    }

    public void DidPressFriends()
    {
        // The Facebook button follows the login state: logout prompt hidden when logged in, login
        // prompt shown otherwise.
        if (SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn)
        {
            facebookButton.gameObject.SetActive(false);
            facebookButtonText.text = Localizer.GetText("social.fb.logout");
        }
        else
        {
            facebookButton.gameObject.SetActive(true);
            facebookButtonText.text = Localizer.GetText("social.fb.login");
        }

        // When offline, a modal is shown and the screen falls back to the achievements tab. The
        // friends and global sprites stay unchanged.
        if (!SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline())
        {
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), "Ok");
            this.DidPressAchievements();
            return;
        }
        RefreshLeaderboardList(true);
        friendsButton.SetSpriteOutline(activeSmallSprites);
        globalButton.SetSpriteOutline(inactiveSmallSprites);
    }

    //Global
    public void DidPressGlobal()
    {
        // The global view checks connectivity first. It always hides the Facebook button, since
        // the global list does not depend on login.
        if (!SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline())
        {
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), "Ok");
            this.DidPressAchievements();
            return;
        }
        facebookButton.gameObject.SetActive(false);
        facebookButtonText.text = Localizer.GetText("social.fb.logout");
        RefreshLeaderboardList(false);
        friendsButton.SetSpriteOutline(inactiveSmallSprites);
        globalButton.SetSpriteOutline(activeSmallSprites);
    }

    /// <summary>
    /// Starts true, so DidPressLeaderboards uses the friend-view button rules until the global view
    /// is chosen.
    /// </summary>
    private bool isShowingFriends = true;

    private System.Collections.IEnumerator RefreshListDueToFBLogin()
    {
        yield return new WaitForSeconds(2f);
    }

    public void FBLoggedIn(FBLoggedIn evt)
    {
        // Reports the connection to analytics and raises ReloadGameData. The leaderboard rows are
        // not rebuilt in this handler.
        StartCoroutine(RefreshListDueToFBLogin());
        RMAnalyticsHelper.OnSocialLoginConnected("FB", SocialLoginLocation.Leaderboards, 0);
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ReloadGameData());
    }

    public void FBLoggedOut(FBLoggedOut evt)
    {
        RMAnalyticsHelper.OnSocialLoginDisconnected("FB", SocialLoginLocation.Leaderboards);
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new UniversalEvents.ReloadGameData());
    }

    public void FBLoggedInError(FBLoggedInError evt)
    {
        // Restores the login prompt. The message then depends on connectivity: the internet prompt
        // when offline, the Facebook prompt otherwise.
        facebookButton.gameObject.SetActive(true);
        facebookButtonText.text = Localizer.GetText("social.fb.login");
        if (!SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline())
        {
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), "Ok");
        }
        else
        {
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.fb.connection"), "Ok");
        }
    }

    public void DidPressFacebook() 
    {
        // When online, switches between logout and login based on the current state. The outcome
        // arrives later through the FBLoggedIn, FBLoggedOut and FBLoggedInError handlers.
        if (!SingletonBehaviour<PlayFabSyncManager>.Instance.IsOnline())
        {
            RowanMcpaddles.RMFrameManager.Instance.ShowBasicModal(Localizer.GetText("prompts.internet.connection"), "Ok");
            return;
        }
        if (SingletonBehaviour<FacebookManager>.Instance.IsLoggedIn)
        {
            SingletonBehaviour<RMFBManager>.Instance.LogoutFB();
        }
        else
        {
            SingletonBehaviour<RMFBManager>.Instance.LoginFB();
        }
    }

    public void DidClickLeaderboardItem(LeaderboardItem item)
    {
    }
}

/// <summary>
/// Implemented by the frame that hosts achievement rows. Each row calls it after handling a claim
/// press.
/// </summary>
public interface IAchievementSource
{
    void DidClaimAchievement();
}

/// <summary>
/// Implemented by the frame that hosts leaderboard rows, which is set as each row's delegate.
/// </summary>
public interface ILeaderboardSource
{
    void DidClickLeaderboardItem(LeaderboardItem item);
}
