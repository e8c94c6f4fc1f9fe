/*
 * Creates the managers of the four service scenes, each under its own root, which
 * DontDestroyOnLoad keeps across scene loads. Every component goes through Add: its object is
 * named after the type, and Views.Build fills its widget fields and DidPress buttons before the
 * caller sets anything else. Building the online scene needs GameDataManager.Instance and its
 * character list to exist already, since the skin map is read from them.
 */
using System.Linq;
using Lanretor.Ads;
using Lanretor.Analytics;
using Lanretor.Data;
using Lanretor.Monetization;
using Lanretor.PlayFab;
using Lanretor.Social;
using Lanretor.UI;
using RowanMcpaddles;
using Stats;
using Tutorial;
using UnityEngine;

namespace Scenes
{
    /// <summary>The additive service scenes; their objects are kept across scene loads.</summary>
    public static class ServiceScenes
    {
        public static void BuildOnlineServices()
        {
            Transform root = Root("OnlineServices");
            Add<PlayFabManager>(root);
            Add<PlayFabSyncManager>(root);
            Add<FacebookManager>(root);
            Add<DataManager>(root);
            // The mapper is assigned after the PlayerDataManager has been added and filled.
            Add<PlayerDataManager>(root)._skinIndexMapper = SkinIndexMapper();
            Add<PlayFabGiftManager>(root);
            Add<PlayFabPromoManager>(root);
            Add<PlayFabNewsManager>(root);
            Add<PlayFabMoreGamesManager>(root);
            Add<PlayFabAdManager>(root);
            Add<LeaderboardManager>(root);
            Add<RMFBManager>(root);
            Add<RMGiftManager>(root);
            Add<RMPromoManager>(root);
        }

        public static void BuildPurchaseServices()
        {
            Transform root = Root("PurchaseServices");
            // Each list is loaded once, and the same instance goes to both the manager and the
            // receiver.
            InAppList inApps = Data.Load<InAppList>("InAppList.json");
            CharacterInappList characterInApps = Data.Load<CharacterInappList>("CharacterInappList.json");
            PurchaseManager manager = Add<PurchaseManager>(root);
            manager.inAppList = inApps;
            manager.characterInappList = characterInApps;
            PurchaseReceiver receiver = Add<PurchaseReceiver>(root);
            receiver.inAppList = inApps;
            receiver.characterInappList = characterInApps;
        }

        public static void BuildDeltaDNAServices()
        {
            Transform root = Root("DeltaDNAServices");
            Add<DeltaDNAManager>(root);
            Add<DeltaDNAAdManager>(root);
        }

        public static void BuildGameServices()
        {
            Transform root = Root("GameServices");
            RMFrameManager frames = Add<RMFrameManager>(root);
            // The frame manager's loading screen starts hidden before FramePrefabs.AddTo gives it
            // its frames.
            frames.loadingScreen.SetActive(false);
            FramePrefabs.AddTo(frames);
            Add<StatManager>(root);
            Add<DailyQuestNotificationHandler>(root);
            TutorialManager tutorials = Add<TutorialManager>(root);
            tutorials.ingameTutorial = Tutorial("TUT_INITIAL");
            tutorials.gachaTutorial = Tutorial("TUT_GACHA");
            tutorials.rivrTutorial = Tutorial("TUT_RIVR");
            // The tap button from Views.Fill is wired to DidTap and starts hidden.
            tutorials.tapButton.onClick.AddListener(tutorials.DidTap);
            tutorials.tapButton.gameObject.SetActive(false);
            RivrDataManager rivr = Add<RivrDataManager>(root);
            rivr.rivrUpgradeList = Data.Load<RivrUpgradeList>("RivrUpgradeList.json");
            rivr.rivrUserList = Data.Load<RivrUserList>("RivrUserList.json");
            Add<GachaManager>(root);
        }

        /// <summary>The skin index map: each skin's position in its character's list of Characters.json.</summary>
        static SkinIndexMapper SkinIndexMapper()
        {
            SkinIndexMapper mapper = ScriptableObject.CreateInstance<SkinIndexMapper>();
            // One group per character, in the character list's order.
            mapper.SetSkinIndexGroups(GameDataManager.Instance.CharacterList.Characters.Select(c =>
            {
                SkinIndexGroup group = new SkinIndexGroup(c.key);
                // Indices follow each character's skin order: skins a, b, c map to 0, 1, 2, stored
                // as short.
                group.SetSkinIndexItems(c.skins.Select((s, i) => new SkinIndexItem(s.key, (short)i)).ToArray());
                return group;
            }).ToArray());
            return mapper;
        }

        static TutorialData Tutorial(string key)
        {
            TutorialData data = ScriptableObject.CreateInstance<TutorialData>();
            data.tutorialKey = key;
            return data;
        }

        static Transform Root(string name)
        {
            GameObject root = new GameObject(name);
            // Keeping the root also keeps every manager parented under it.
            Object.DontDestroyOnLoad(root);
            return root.transform;
        }

        static T Add<T>(Transform root) where T : Component
        {
            // The object is named after the type, so PurchaseManager lives on an object called
            // PurchaseManager.
            return Views.Build<T>(typeof(T).Name, root);
        }
    }
}
