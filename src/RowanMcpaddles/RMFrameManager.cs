// The files reach the one frame manager both as RowanMcpaddles.RMFrameManager and, through
// `using NorriZo`, as plain RMFrameManager; this alias serves the second group.
global using RMFrameManager = RowanMcpaddles.RMFrameManager;

using System;
using System.Collections.Generic;
using UnityEngine;
using Characters;
using Lanretor.PlayFab;
using Lanretor.UI;
using Lanretor.Util;

namespace RowanMcpaddles
{
    /// <summary>
    /// Keeps the shown frames on a stack (the last one is current and focused) and opens each frame
    /// from its prefab. Prefab registry for scene code: put one prefab per frame class in
    /// framePrefabs (looked up by exact type; each Show instantiates it under this object and
    /// activates it) and set loadingScreen to the overlay object. Identifiers (Frame.identifier)
    /// the code and the tutorial data rely on: MainMenuFrame "mainmenu", InAppFrame "inapp",
    /// PiggyBankFrame "piggybank", PauseFrame "PAUSEFRAME", ScreenshotFrame "SCREENSHOTFRAME";
    /// the others use their lower-case class name without "Frame" (e.g. "rivr", "postgame").
    /// A Show for a frame class already on the stack closes the frames above it instead.
    /// Escape reaches DidPressAndroidBack of every shown frame, bottom first, in the same frame.
    /// </summary>
    public class RMFrameManager : SingletonBehaviour<RMFrameManager>
    {
        public List<Frame> framePrefabs = new List<Frame>();
        public GameObject loadingScreen;

        readonly List<Frame> frames = new List<Frame>();

        /// <summary>Gift popups waiting for the shown one to close, oldest first (see ShowReceiveGift).</summary>
        readonly List<KeyValuePair<PlayFabGift, Action>> pendingGifts = new List<KeyValuePair<PlayFabGift, Action>>();

        public event Action<Frame> ShowedFrame;
        public event Action<Frame> HidFrame;

        /// <summary>The shown frames, bottom first.</summary>
        public IList<Frame> ShownFrames
        {
            get { return frames.AsReadOnly(); }
        }

        public Frame CurrentFrame
        {
            get { return frames.Count > 0 ? frames[frames.Count - 1] : null; }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                foreach (Frame frame in frames.ToArray())
                {
                    if (frames.Contains(frame) && !frame.IsMinimized)
                    {
                        frame.DidPressAndroidBack();
                    }
                }
            }
        }

        public bool FrameIDExists(string identifier)
        {
            return frames.Exists(f => f.Identifier == identifier);
        }

        public T Show<T>() where T : Frame
        {
            T shown = (T)frames.Find(f => f is T);
            if (shown != null)
            {
                while (CurrentFrame != shown)
                {
                    Remove(CurrentFrame);
                }
                FocusTop();
                return shown;
            }
            shown = (T)Instantiate(framePrefabs.Find(p => p.GetType() == typeof(T)), transform);
            shown.gameObject.SetActive(true);
            if (CurrentFrame != null)
            {
                CurrentFrame.IsFocused = false;
            }
            frames.Add(shown);
            shown.IsFocused = true;
            shown.Show();
            if (ShowedFrame != null)
            {
                ShowedFrame(shown);
            }
            return shown;
        }

        /// <summary>
        /// Closes the given frame wherever it is on the stack; the new top frame gets DidFocus. A closed
        /// gift popup opens the next waiting one.
        /// </summary>
        public void Hide(Frame frame)
        {
            Remove(frame);
            FocusTop();
            if (frame is ReceiveGiftFrame && pendingGifts.Count > 0)
            {
                Action next = pendingGifts[0].Value;
                pendingGifts.RemoveAt(0);
                next();
            }
        }

        public void HideCurrent(bool instant = false)
        {
            Hide(CurrentFrame);
        }

        public void HideAll(bool instant)
        {
            pendingGifts.Clear();
            while (frames.Count > 0)
            {
                Remove(CurrentFrame);
            }
        }

        public void HideToIdentifier(string identifier)
        {
            while (frames.Count > 0 && CurrentFrame.Identifier != identifier)
            {
                Remove(CurrentFrame);
            }
            FocusTop();
        }

        /// <summary>Hides the current frame but keeps it on the stack; it comes back when it is on top again.</summary>
        public void MinimizeCurrent(bool instant)
        {
            Frame frame = CurrentFrame;
            frame.IsFocused = false;
            frame.IsMinimized = true;
            frame.gameObject.SetActive(false);
        }

        public void ShowLoadingScreen()
        {
            loadingScreen.SetActive(true);
        }

        public void HideLoadingScreen()
        {
            loadingScreen.SetActive(false);
        }

        void Remove(Frame frame)
        {
            if (!frames.Remove(frame))
            {
                return;
            }
            frame.IsFocused = false;
            if (HidFrame != null)
            {
                HidFrame(frame);
            }
            frame.gameObject.SetActive(false);
            Destroy(frame.gameObject);
        }

        void FocusTop()
        {
            Frame top = CurrentFrame;
            if (top == null || top.IsFocused)
            {
                return;
            }
            top.IsFocused = true;
            if (top.IsMinimized)
            {
                top.IsMinimized = false;
                top.gameObject.SetActive(true);
            }
            top.DidFocus();
        }

        /// <summary>
        /// The menu with the coin HUD under it; a finished trial then offers its bundle, or a due
        /// trial offers the next trial character.
        /// </summary>
        public void ShowCoinAndMainMenuFrame()
        {
            Show<CoinFrame>();
            Show<MainMenuFrame>();
            PlayerDataManager player = SingletonBehaviour<PlayerDataManager>.Instance;
            if (player.ShowBundleOffer())
            {
                CharacterSkinItem tried = player.GetTrialSkinItem();
                player.ClearTrialInfo();
                player.Save();
                Show<CharacterBundleFrame>().LoadCharacter(tried, new CharacterSkinItem { characterKey = tried.characterKey, skinKey = "bundle" });
            }
            else if (player.ShowTrialCharacter())
            {
                CharacterSkinItem next = GameDataManager.Instance.TrialCharacters.NextTrialCharacter();
                if (next != null)
                {
                    Show<TrialFrame>().ShowTrialCharacter(next);
                }
            }
        }

        public void ShowTutorialFrame() { Show<TutorialPlayFrame>(); }
        public void ShowGameFrame() { Show<GameFrame>(); }
        public void ShowPauseFrame() { Show<PauseFrame>(); }
        /// <summary>The results with the coin HUD under them, which counts the run's coins up.</summary>
        public void ShowPostGameFrame() { Show<CoinFrame>(); Show<PostGameFrame>(); }
        public void ShowSettings() { Show<SettingsFrame>(); }
        public void ShowCredits() { Show<CreditsFrame>(); }
        public void ShowMoreGames() { Show<MoreGamesFrame>(); }
        public void ShowResetDataModal() { Show<ResetDataModal>(); }
        public void ShowDailyQuest() { Show<DailyQuestFrame>(); }
        public void ShowAchievements() { Show<AchievementsFrame>(); }
        public void ShowInAppFrame() { Show<InAppFrame>(); }
        public void ShowPiggyBankFrame() { Show<PiggyBankFrame>(); }
        public void ShowCharacterSelect() { Show<CharacterSelectFrame>(); }
        public void ShowRivr() { Show<RivrFrame>(); }
        public void ShowNews() { Show<NewsFrame>(); }
        public void ShowGachaponFrame() { Show<GachaponFrame>(); }
        public void ShowGachaponOpenRewardFrame() { Show<GachaponOpenRewardFrame>(); }
        public void ShowThankYouFrame() { Show<ThankYouFrame>(); }
        public void ShowScreenshot() { Show<ScreenshotFrame>(); }
        public void ShowConfirmPostGameRivrCollect() { Show<ConfirmRivrCollectFrame>(); }
        public void ShowWatchAdQuest() { Show<WatchAdQuestFrame>(); }
        public WatchAdContinueFrame ShowWatchAdContinue() { return Show<WatchAdContinueFrame>(); }
        public void ShowWatchAdCoins(int coins) { Show<WatchAdCoinsFrame>().SetData(coins); }
        public void ShowWatchAdFollowers(string key, int followers) { Show<WatchAdFollowersFrame>().SetData(key, followers); }
        public void ShowPurchaseFailed(string text) { Show<PurchaseFailedFrame>().SetText(text); }
        public void ShowCharacterStats(CharacterData data) { Show<CharacterStatsFrame>().SetData(data); }

        public void ShowRivrProfile(string key)
        {
            RivrProfileFrame frame = Show<RivrProfileFrame>();
            frame.characterKey = key;
            frame.Refresh();
        }

        public void ShowRivrUpgrade(string key)
        {
            RivrUpgradeFrame frame = Show<RivrUpgradeFrame>();
            frame.characterKey = key;
            frame.Refresh();
        }

        public void ShowBasicModal(string mainText, string buttonText, string redirectOption = "", string redirectKey = "")
        {
            Show<BasicModalFrame>().SetData(mainText, buttonText, redirectOption, redirectKey);
        }

        public void ShowTwoButtonFrame(string desc, string okText, string cancelText, TwoButtonModalFrame.Callback callback)
        {
            Show<TwoButtonModalFrame>().ShowModal(desc, okText, cancelText, callback);
        }

        /// <summary>
        /// One gift popup at a time: while one is shown, another gift waits and opens when it closes
        /// (Hide), so each OK redeems its own gift. A gift already shown or waiting is not added again.
        /// </summary>
        public void ShowReceiveGift(string title, string desc, string okText, PlayFabGift gift, ReceiveGiftFrame.Callback callback)
        {
            ReceiveGiftFrame shown = (ReceiveGiftFrame)frames.Find(f => f is ReceiveGiftFrame);
            if (shown != null)
            {
                if (shown.gift.giftID != gift.giftID && !pendingGifts.Exists(p => p.Key.giftID == gift.giftID))
                {
                    pendingGifts.Add(new KeyValuePair<PlayFabGift, Action>(gift, () => ShowReceiveGift(title, desc, okText, gift, callback)));
                }
                return;
            }
            Show<ReceiveGiftFrame>().ShowModal(title, desc, okText, gift, callback);
        }

        public void ShowConflicResolver(string title, string desc, string okText, string cancelText, ConflictResolverFrame.Callback callback)
        {
            Show<ConflictResolverFrame>().ShowModal(title, desc, okText, cancelText, callback);
        }
    }
}
