/*
 * Finishes the frame prefabs that Prefab<T> fetches from the RMFrameManager, working on the
 * children Views.Fill gave them. It finds each child by the field or handler name it was made
 * under, moves children into sub-panels with Under, and swaps placeholder buttons for Calvonia
 * buttons through Tab, Row and Keyless. It also builds list-item templates under Views.PrefabRoot
 * and passes them into the frames' prefab fields. Transform.Find only searches direct children,
 * and a missing name ends in a NullReferenceException, so each step must run while its child still
 * sits directly under its owner. Several of the orders below depend on that.
 */
using System;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using Lanretor.UI;
using Lanretor.UI.Effects;
using RivrAPI;
using RowanMcpaddles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Scenes.FramePrefabs;

namespace Scenes
{
    /// <summary>
    /// What the progress and social frames' prefabs hold beyond their placeholder views: list item
    /// prefabs, own-type parts, root animators and the buttons the inspector wires to handlers that
    /// are not DidPress....
    /// </summary>
    public static class SocialFramePrefabs
    {
        public static void Complete(RMFrameManager manager)
        {
            // The coin HUD carries the tag RivrFrame looks for before it credits collected income.
            Prefab<CoinFrame>(manager).gameObject.tag = "CoinFrame";
            Handlers(Prefab<MainMenuFrame>(manager), "ClaimGiftTest");
            // DidShow is static, so each call of Complete adds one more subscription to
            // ShowedFrame.
            manager.ShowedFrame += DidShow;

            DailyQuests(Prefab<DailyQuestFrame>(manager));
            Achievements(Prefab<AchievementsFrame>(manager));
            Rivr(Prefab<RivrFrame>(manager));
            ThemeList themes = Data.Load<ThemeList>("ThemeList.json");
            RivrProfile(Prefab<RivrProfileFrame>(manager), themes);
            RivrUpgrades(Prefab<RivrUpgradeFrame>(manager));

            // Each watch-ad frame's button moves into its own watchPanel child.
            foreach (Frame ad in new Frame[] { Prefab<WatchAdQuestFrame>(manager), Prefab<WatchAdCoinsFrame>(manager), Prefab<WatchAdFollowersFrame>(manager) })
            {
                Under(ad, "DidPressWatchAd", "watchPanel");
            }

            NewsFrame news = Prefab<NewsFrame>(manager);
            // The three social link buttons move into _buttonRoot.
            foreach (string link in new[] { "DidPressTwitter", "DidPressInstagram", "DidPressFB" })
            {
                Under(news, link, "_buttonRoot");
            }
            // Cell sets cellIdentifier to the template's name, so the default, preview, banner and
            // article cells are told apart as NewsItem, NewsPreviewItem, NewsBannerItem and
            // NewsArticleItem.
            ListFrame(news, Cell<NewsItem>("NewsItem"));
            Replace(news, "_previewItemPrefab", Cell<NewsItem>("NewsPreviewItem").gameObject);
            Replace(news, "_bannerItemPrefab", Cell<NewsItem>("NewsBannerItem").gameObject);
            Replace(news, "_fullArticleItemPrefab", Cell<NewsItem>("NewsArticleItem").gameObject);
            NewsItem sizer = Part<NewsItem>(news, "_fakeSizer");
            // Adding a RectTransform replaces the sizer's plain Transform; the spinner is added
            // after that swap, and the sizer then starts hidden.
            sizer.gameObject.AddComponent<RectTransform>();
            Part<LoadingSpinner>(sizer, "loadingSpinner");
            sizer.gameObject.SetActive(false);
            ListFrame(Prefab<MoreGamesFrame>(manager), Cell<MoreGamesItem>("MoreGamesItem"));

            PostGame(Prefab<PostGameFrame>(manager));

            ReceiveGiftFrame gift = Prefab<ReceiveGiftFrame>(manager);
            // Under needs a direct child named DidConfirm when it runs, so the label move comes
            // after Handlers.
            Handlers(gift, "DidConfirm");
            Under(gift, "okButtonText", "DidConfirm");
        }

        /// <summary>The shop asks for its promo once it has started (ShowPromo has no caller in the scripts).</summary>
        static void DidShow(Frame frame)
        {
            if (frame is InAppFrame)
            {
                frame.Invoke("ShowPromo", 0f);
            }
        }

        static void DailyQuests(DailyQuestFrame frame)
        {
            // The frame and the item template each get their own Animator.
            frame.gameObject.AddComponent<Animator>();
            DailyQuestItem item = Views.Prefab<DailyQuestItem>("DailyQuestItem");
            item.gameObject.AddComponent<Animator>();
            Part<RivrUpgradeProgressBar>(item, "progressBar");
            // The claim button's click goes through Bind to the item's OnClaimPressed.
            item.transform.Find("claimButton").gameObject.AddComponent<Button>().onClick.AddListener(Bind<UnityAction>(item, "OnClaimPressed"));
            // Part and the claim button are handled before this loop, so progressBar and
            // claimButton are in place when they move into activeObject; after the move they are
            // no longer direct children of the item.
            foreach (string child in new[] { "questName", "questDescription", "reward", "reward2", "progressBar", "claimButton", "doneMarker" })
            {
                Under(item, child, "activeObject");
            }
            Handlers(item, "OnSlotUnlock");
            // The unlock button and the unlock cost go into lockedObject instead.
            Under(item, "OnSlotUnlock", "lockedObject");
            Under(item, "unlockCost", "lockedObject");
            // The finished template stays under the inactive prefab root and is handed to
            // dailyQuestItemPrefab.
            Replace(frame, "dailyQuestItemPrefab", item.gameObject);
        }

        static void Achievements(AchievementsFrame frame)
        {
            frame.gameObject.AddComponent<Animator>();
            // Each Tab replaces a handler's button with a new one of the same name, so the Under
            // calls below move the replacement.
            Tab(frame, "achievementsButton", "DidPressAchievements");
            Tab(frame, "leaderButton", "DidPressLeaderboards");
            Tab(frame, "statsButton", "DidPressStats");
            Tab(frame, "friendsButton", "DidPressFriends");
            Tab(frame, "globalButton", "DidPressGlobal");
            Alias(frame, "facebookButton", "DidPressFacebook");
            Under(frame, "facebookButtonText", "DidPressFacebook");
            // This runs after Tab and Alias, so the new friends, global and Facebook buttons
            // travel with the leaderboard view.
            foreach (string child in new[] { "DidPressFriends", "DidPressGlobal", "DidPressFacebook", "leaderBoardContainer" })
            {
                Under(frame, child, "leaderboardsView");
            }
            Under(frame, "container", "achievementsView");
            // Only the achievements view stays active; the leaderboard and stats views start
            // hidden.
            frame.transform.Find("leaderboardsView").gameObject.SetActive(false);
            frame.transform.Find("statsView").gameObject.SetActive(false);
            Part<ScrollRectAnimate>(frame, "_scrollRectAnimate");
            MainScene.Set(frame, "characterList", GameDataManager.Instance.CharacterList);

            AchievementsItem item = Views.Prefab<AchievementsItem>("AchievementsItem");
            Part<RivrUpgradeProgressBar>(item, "progressBar");
            item.transform.Find("claimButton").gameObject.AddComponent<Button>().onClick.AddListener(Bind<UnityAction>(item, "OnClaimPressed"));
            Replace(frame, "achievementItemPrefab", item.gameObject);
            LeaderboardItem row = Views.Prefab<LeaderboardItem>("LeaderboardItem");
            // The row template starts with its highlight off.
            row.highlight.SetActive(false);
            Replace(frame, "leaderboardItemPrefab", row.gameObject);
        }

        /// <summary>A tab: the handler's button is a CalvoniaButtonImage with top and bottom images, set into the field.</summary>
        static void Tab(Component owner, string field, string handler)
        {
            // DestroyImmediate, not Destroy: a deferred destroy would leave the old object in
            // place for the Find calls that follow, and they could return it instead of its
            // replacement.
            UnityEngine.Object.DestroyImmediate(owner.transform.Find(handler).gameObject);
            CalvoniaButtonImage tab = new GameObject(handler).AddComponent<CalvoniaButtonImage>();
            tab.transform.SetParent(owner.transform, false);
            tab.autoRegister = false;
            MainScene.Set(tab, "_topImage", new GameObject("top").AddComponent<Image>());
            MainScene.Set(tab, "_bottomImage", new GameObject("bottom").AddComponent<Image>());
            // Both images are created without a parent and moved under the tab after being set.
            tab.TopImage.transform.SetParent(tab.transform, false);
            tab.BottomImage.transform.SetParent(tab.transform, false);
            // The click calls the owner's handler, not anything on the tab itself.
            tab.onClick.AddListener(Bind<UnityAction>(owner, handler));
            Replace(owner, field, tab);
        }

        /// <summary>
        /// The results frame: its row buttons are CalvoniaButtonImages with a label (the Rivr and ad rows
        /// also under their Button fields), the panel and rows measured by RectTransforms.
        /// </summary>
        static void PostGame(PostGameFrame frame)
        {
            frame.gameObject.AddComponent<Animator>();
            // The Rivr row's object gets its RectTransform once its label is in place.
            Row(frame, "_rivrButton", "DidPressRivrEarnings", "rivrEarningsButton").gameObject.AddComponent<RectTransform>();
            Row(frame, "_watchAdButton", "DidPressGetFreeCoins", "getCoinsButton");
            // The trial row ("N runs left") takes the replay row's slot and restarts the run as it does.
            CalvoniaButtonImage trial = UnityEngine.Object.Instantiate(Row(frame, "_replayButton", "DidPressRestart", null), frame.transform);
            // Renamed because Instantiate names a copy after its source with a (Clone) suffix.
            trial.name = "DidPressRestart";
            Replace(frame, "_trialButton", trial);
            Panel(frame, "endTrialPanel", "DidPressEndTrial", "DidPressKeepPlaying");
            Alias(frame, "gachaButton", "DidPressGachapon");
            Alias(frame, "homeButton", "DidPressHome");
            Alias(frame, "shareButton", "DidPressShare");
            Transform panel = frame.transform.Find("postGamePanel").gameObject.AddComponent<RectTransform>();
            // This Find must run before the loop below, because once DidPressGetFreeCoins moves
            // into postGamePanel it is no longer a direct child of the frame.
            MainScene.Set(frame, "watchAdButton", frame.transform.Find("DidPressGetFreeCoins").gameObject.AddComponent<ButtonAnimator>());
            // The results rows sit in the results panel, which the end-trial panel takes the place of.
            foreach (Button row in frame.GetComponentsInChildren<Button>(true).Where(b => b.transform.parent == frame.transform))
            {
                row.transform.SetParent(panel, false);
            }
            // The two bubbles, the spinner and the loading background all start hidden.
            Part<MessageBubble>(frame, "_watchAdBubble").gameObject.SetActive(false);
            Part<MessageBubble>(frame, "_rivrBubble").gameObject.SetActive(false);
            Part<LoadingSpinner>(frame, "_spinner").gameObject.SetActive(false);
            frame.transform.Find("_loadingBG").gameObject.SetActive(false);
            ScoreTaker scoreTaker = Part<ScoreTaker>(frame, "_scoreTaker");
            Part<ImageSaver>(scoreTaker, "_saver");
            // The score card the share image is cut from: 800 × 600 pixels around the screen centre.
            scoreTaker.transform.Find("botLeftTransform").localPosition = new Vector3(-400, -300, 0);
            scoreTaker.transform.Find("topRightTransform").localPosition = new Vector3(400, 300, 0);
        }

        /// <summary>A results row: the handler's button as a CalvoniaButtonImage with an outlined label.</summary>
        static CalvoniaButtonImage Row(Component owner, string field, string handler, string buttonField)
        {
            Tab(owner, field, handler);
            // Tab destroyed the old child, so this Find returns the new CalvoniaButtonImage of
            // that name.
            CalvoniaButtonImage row = owner.transform.Find(handler).GetComponent<CalvoniaButtonImage>();
            Text label = new GameObject("label").AddComponent<Text>();
            label.gameObject.AddComponent<Outline>();
            label.transform.SetParent(row.transform, false);
            // The outlined label is passed as the row's _text.
            MainScene.Set(row, "_text", label);
            // With null, as for the replay row, the row is set only under field.
            if (buttonField != null)
            {
                Replace(owner, buttonField, row);
            }
            return row;
        }

        static void Rivr(RivrFrame frame)
        {
            Alias(frame, "collectButton", "DidPressCollect");
            Under(frame, "collectButtonText", "DidPressCollect");
            Part<MessageBubble>(frame, "_collectBubble").gameObject.SetActive(false);

            RivrItem item = Views.Prefab<RivrItem>("RivrItem");
            // The coin tick gets a Text and starts hidden.
            item.transform.Find("coinTickObject").gameObject.AddComponent<Text>();
            item.transform.Find("coinTickObject").gameObject.SetActive(false);
            Alias(item, "itemButton", "DidPressRivrItem");
            // badgeText moves under badge before badge is hidden, so it hides along with it.
            Under(item, "badgeText", "badge");
            item.badge.SetActive(false);
            // The corners the Rivr tutorial cuts out around the first row (keys set by OnItemLoad).
            foreach (string corner in new[] { "topRight", "botLeft" })
            {
                // Each corner is a CalvoniaItem with a RectTransform and automatic registration
                // switched off.
                CalvoniaItem c = Part<CalvoniaItem>(item, corner);
                c.gameObject.AddComponent<RectTransform>();
                c.autoRegister = false;
            }
            Replace(frame, "rivrItemPrefab", item.gameObject);
        }

        static void RivrProfile(RivrProfileFrame frame, ThemeList themes)
        {
            frame.gameObject.AddComponent<RectTransform>();
            // The same ThemeList instance goes to the frame and to both item templates.
            frame.themeList = themes;
            Alias(frame, "boostButton", "DidPressBoost");
            frame.boostButton.gameObject.AddComponent<Image>();
            Under(frame, "boostText", "DidPressBoost");
            Part<MessageBubble>(frame, "_boostBubble").gameObject.SetActive(false);
            frame.boostButtonHighlighter = Part<ImageHighlighter>(frame, "boostButtonHighlighter");
            frame.upgradesButtonHighlighter = Part<ImageHighlighter>(frame, "upgradesButtonHighlighter");

            RivrProfileImageItem post = Views.Prefab<RivrProfileImageItem>("RivrProfileImageItem");
            post.gameObject.AddComponent<RectTransform>();
            MainScene.Set(post, "themeList", themes);
            post.rivrUserList = Data.Load<RivrUserList>("RivrUserList.json");
            // Keyless makes a fresh CalvoniaButton for DidPressShare, and Replace then hands it to
            // _shareButton.
            Button share = Keyless(post, "DidPressShare");
            Replace(post, "_shareButton", share);
            Replace(frame, "rivrProfileItemPrefab", post.gameObject);

            RivrProfileIntroItem intro = Views.Prefab<RivrProfileIntroItem>("RivrProfileIntroItem");
            intro.gameObject.AddComponent<RectTransform>();
            MainScene.Set(intro, "themeList", themes);
            Replace(frame, "rivrProfileIntroPrefab", intro.gameObject);
        }

        static void RivrUpgrades(RivrUpgradeFrame frame)
        {
            frame.rivrUpgradeList = Data.Load<RivrUpgradeList>("RivrUpgradeList.json");
            RivrUpgradeItem item = Views.Prefab<RivrUpgradeItem>("RivrUpgradeItem");
            // Keyless runs before price moves, so price lands in the new buy button rather than
            // the destroyed one.
            Replace(item, "buyButton", Keyless(item, "DidPressBuy"));
            Under(item, "price", "DidPressBuy");
            Part<RivrUpgradeProgressBar>(item, "progressBar");
            item.buyButtonHighlighter = Part<ImageHighlighter>(item, "buyButtonHighlighter");
            // The bar fills between PreFillAnimatorDone and the post-fill clip, whose end returns the item to idle.
            Animator animator = item.gameObject.AddComponent<Animator>();
            RuntimeAnimatorController clips = new RuntimeAnimatorController();
            // Taking each pair as time and event: PreFill lasts 0.5, with PreFillAnimatorDone at
            // 0.2 and PostFillAnimationEarlyStart at its end. PostFill's single event sits at its
            // end, 0.3.
            clips.Add("PreFill", 0.5f, (0.2f, "PreFillAnimatorDone"), (0.5f, "PostFillAnimationEarlyStart"));
            clips.Add("PostFill", 0.3f, (0.3f, "PostFillAnimationDone"));
            animator.runtimeAnimatorController = clips;
            Replace(item, "upgradeItemAnimator", animator);
            Replace(frame, "rivrUpgradeItemPrefab", item.gameObject);
        }

        /// <summary>A list frame's scroller, spinner, root animator, cell prefabs and back button.</summary>
        static void ListFrame(Frame frame, Component cell)
        {
            frame.gameObject.AddComponent<Animator>();
            Part<RMEnhancedScroller>(frame, "feedScroller");
            Part<LoadingSpinner>(frame, "spinner");
            // Each call makes its own NullItem template under the prefab root, so the news and
            // more-games frames get separate ones.
            GameObject empty = new GameObject("NullItem");
            empty.transform.SetParent(Views.PrefabRoot, false);
            // Its identifier matches its name, like the cells Cell builds.
            empty.AddComponent<EnhancedScrollerCellView>().cellIdentifier = "NullItem";
            Replace(frame, "nullItemPrefab", empty);
            Replace(frame, "defaultItemPrefab", cell.gameObject);
            Handlers(frame, "BackButtonPressed");
        }

        /// <summary>A list cell prefab identified by its name, with its loading spinner.</summary>
        static T Cell<T>(string name) where T : EnhancedScrollerCellView
        {
            T cell = Views.Prefab<T>(name);
            // The identifier equals the object's name and the key it was built under.
            cell.cellIdentifier = name;
            Part<LoadingSpinner>(cell, "loadingSpinner");
            return cell;
        }

        /// <summary>The handler's button as a CalvoniaButton the code registers itself under its key.</summary>
        static CalvoniaButton Keyless(Component owner, string handler)
        {
            UnityEngine.Object.DestroyImmediate(owner.transform.Find(handler).gameObject);
            CalvoniaButton button = new GameObject(handler).AddComponent<CalvoniaButton>();
            button.transform.SetParent(owner.transform, false);
            button.autoRegister = false;
            // Clicks go to the owner's handler; the caller decides which field, if any, receives
            // the button.
            button.onClick.AddListener(Bind<UnityAction>(owner, handler));
            return button;
        }

        static void Under(Component owner, string child, string parent)
        {
            // Both names must be direct children of owner; with false, the child keeps its local
            // position under the new parent.
            owner.transform.Find(child).SetParent(owner.transform.Find(parent), false);
        }
    }
}
