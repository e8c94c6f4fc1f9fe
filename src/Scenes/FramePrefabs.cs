using System;
using System.Linq;
using System.Reflection;
using Characters;
using Lanretor.Monetization;
using Lanretor.UI;
using RowanMcpaddles;
using Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// The frame prefabs RMFrameManager shows: one placeholder view per concrete frame class, with the
    /// identifier the code and the tutorial data look for, then what each menu and shop prefab holds
    /// beyond it (item prefabs, own-type parts, inspector-wired toggles and sliders, tutorial keys).
    /// </summary>
    public static class FramePrefabs
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void AddTo(RMFrameManager manager)
        {
            foreach (Type type in typeof(FramePrefabs).Assembly.GetTypes().Where(t => typeof(Frame).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                Frame frame = (Frame)Views.Build(type, type.Name, Views.PrefabRoot);
                typeof(Frame).GetField("identifier", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(frame, Identifier(type));
                manager.framePrefabs.Add(frame);
            }
            Complete(manager);
            SocialFramePrefabs.Complete(manager);
        }

        /// <summary>"mainmenu", "inapp", "PAUSEFRAME" ... as the code names them; else the lower-case class name without "Frame".</summary>
        static string Identifier(Type type)
        {
            switch (type.Name)
            {
                case "MainMenuFrame": return "mainmenu";
                case "PauseFrame": return "PAUSEFRAME";
                case "ScreenshotFrame": return "SCREENSHOTFRAME";
                default: return type.Name.Replace("Frame", "").ToLowerInvariant();
            }
        }

        /// <summary>The menu, shop and modal frames, and the canvas, coin burst spawner and tutorial cutout beside them.</summary>
        static void Complete(RMFrameManager manager)
        {
            // The frames' canvas: the tutorial cutout and the score taker turn widget positions into screen points
            // through its camera, an orthographic one on the widgets' origin (the screen centre), one unit a pixel.
            Camera uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            uiCamera.transform.SetParent(manager.transform, false);
            uiCamera.enabled = false;
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = Screen.height / 2f;
            manager.gameObject.AddComponent<Canvas>().worldCamera = uiCamera;

            CoinRewardBurst burst = Views.Prefab<CoinRewardBurst>("CoinRewardBurst");
            MainScene.Set(Views.Build<CoinBurstSpawner>("CoinBurstSpawner", manager.transform), "burstPrefab", burst);

            TutorialCutout cutout = Views.Build<TutorialCutout>("TutorialCutout", manager.transform);
            cutout.material = new Material((Shader)null);

            InAppList inApps = Data.Load<InAppList>("InAppList.json");
            CharacterList characters = GameDataManager.Instance.CharacterList;
            RarityList rarities = Data.Load<RarityList>("RarityList.json");

            MainMenuFrame menu = Prefab<MainMenuFrame>(manager);
            Keyed(menu, "DidPressCharacterSelect", "characterselect");
            Keyed(menu, "DidPressRivr", "rivr");
            Group(menu);
            Alias(menu, "playButton", "DidPressPlay");

            CoinFrame coins = Prefab<CoinFrame>(manager);
            Group(coins);
            coins.transform.Find("coinsToAddPanel").gameObject.AddComponent<Animator>();

            SettingsFrame settings = Prefab<SettingsFrame>(manager);
            settings.gameObject.AddComponent<Animator>();
            Alias(settings, "facebookButton", "DidPressFacebook");
            Alias(settings, "restorePurchaseObject", "DidPressRestorePurchases");
            Toggle(settings, "bgmToggle", "ToggleBGM");
            Toggle(settings, "sfxToggle", "ToggleSFX");
            Slider sensitivity = settings.transform.Find("sensitivitySlider").GetComponent<Slider>();
            sensitivity.maxValue = 100f;
            sensitivity.onValueChanged.AddListener(Bind<UnityAction<float>>(settings, "DidAdjustSensitivity"));
            settings.transform.Find("languageDropdown").GetComponent<Dropdown>().onValueChanged.AddListener(Bind<UnityAction<int>>(settings, "LanguageSelectionChanged"));
            Handlers(settings, "ToggleDropDown", "ResetData", "SaveData");

            PauseFrame pause = Prefab<PauseFrame>(manager);
            Panel(pause, "m_confirmPanelAnimator", "DidPressExitToHome", "DidPressCancelExit");
            Panel(pause, "endTrialConfirmation", "DidPressEndTrial", "DidPressKeepPlaying");
            Toggle(pause, "bgmToggle", "ToggleBGM");
            Toggle(pause, "sfxToggle", "ToggleSFX");
            Slider pauseSensitivity = pause.transform.Find("sensitivitySlider").GetComponent<Slider>();
            pauseSensitivity.maxValue = 100f;
            pauseSensitivity.onValueChanged.AddListener(Bind<UnityAction<float>>(pause, "DidAdjustSensitivity"));

            Handlers(Prefab<CreditsFrame>(manager), "DidTap");

            InAppFrame shop = Prefab<InAppFrame>(manager);
            shop.gameObject.AddComponent<Animator>();
            MainScene.Set(shop, "inAppList", inApps);
            MainScene.Set(shop, "inAppItem", Views.Prefab<InAppItem>("InAppItem").gameObject);
            Part<MessageBubble>(shop, "_multiplierBubble").gameObject.SetActive(false);
            Part<CoinDoublerButtonFX>(shop, "coinDoublerFX").transform.Find("activeObject").gameObject.SetActive(false);
            Alias(shop, "coinMultiplierButton", "DidPressCoinMultiplier");
            Alias(shop, "promoButton", "DidPressBuyBundleButton");
            foreach (string text in new[] { "promoButtonBannerTitle", "promoButtonXValueText", "promoButtonDescriptionText", "promoButtonImage", "promoButtonCostText", "promoButtonOfferEndsText" })
            {
                shop.transform.Find(text).SetParent(shop.promoButton.transform, false);
            }

            PiggyBankFrame piggy = Prefab<PiggyBankFrame>(manager);
            piggy.inAppList = inApps;
            Alias(piggy, "buyButton", "DidPressBuy");
            Replace(piggy, "animator", piggy.gameObject.AddComponent<Animator>());
            RuntimeAnimatorController pig = new RuntimeAnimatorController();
            pig.Add("Break", 1.5f, (0.8f, "PlayPiggyPopParticles"), (1.4f, "DidFinishParticles"));
            piggy.animator.runtimeAnimatorController = pig;

            // Frames whose back key closes them through the inherited DidPressBack show a Back button for it.
            foreach (Frame frame in new Frame[] { Prefab<CharacterSelectFrame>(manager), Prefab<CharacterStatsFrame>(manager), Prefab<ConfirmRivrCollectFrame>(manager),
                Prefab<GachaponFrame>(manager), Prefab<PurchaseFailedFrame>(manager), Prefab<RivrProfileFrame>(manager), Prefab<RivrUpgradeFrame>(manager), Prefab<TrialFrame>(manager),
                Prefab<NewsFrame>(manager), Prefab<MoreGamesFrame>(manager) })
            {
                Handlers(frame, "DidPressBack");
            }
            Alias(Prefab<ScreenshotFrame>(manager), "shutterButton", "DidPressTakePhoto");

            CharacterSelectFrame select = Prefab<CharacterSelectFrame>(manager);
            Keyed(select, "DidPressGachapon", "gachapon");
            Group(select);
            Alias(select, "selectButton", "DidPressSelect");
            Alias(select, "buyButton", "DidPressBuy");

            CharacterStatsFrame stats = Prefab<CharacterStatsFrame>(manager);
            foreach (string row in new[] { "speedItem", "turnItem", "jumpItem", "scoreItem" })
            {
                CharacterStatItem item = Part<CharacterStatItem>(stats, row);
                MainScene.Set(item, "stars", Enumerable.Range(0, 5).Select(i => Views.Build<CharacterStatStar>("star" + i, item.transform)).ToArray());
            }

            GachaponFrame gachapon = Prefab<GachaponFrame>(manager);
            Keyed(gachapon, "DidPressBuy", "buy");
            Group(gachapon);
            Alias(gachapon, "buyButton", "DidPressBuy");

            MainScene.Set(Prefab<GachaponOpenRewardFrame>(manager), "oddsList", Data.Load<RandomizedOddsList>("RandomizedOddsList.json"));

            foreach (CharacterData character in characters.Characters.Where(c => c.shopPrefab == null))
            {
                character.shopPrefab = Views.Prefab<CharacterSkinPlacer>("shop_" + character.key).gameObject;
            }
            TrialFrame trial = Prefab<TrialFrame>(manager);
            trial.characterList = characters;
            MainScene.Set(trial, "rarityList", rarities);
            Handlers(trial, "DidStartTrial", "ShowCharacterInfo");

            CharacterBundleFrame bundle = Prefab<CharacterBundleFrame>(manager);
            MainScene.Set(bundle, "characterList", Data.Load<CharacterInappList>("CharacterInappList.json"));
            MainScene.Set(bundle, "characters", characters);
            bundle.singleObject = BundleItem("BuySingle", rarities);
            bundle.bundleObject = BundleItem("BuyBundle", rarities);

            Alias(Prefab<TutorialPlayFrame>(manager), "playButton", "DidPressPlay");
            Handlers(Prefab<TwoButtonModalFrame>(manager), "DidConfirm", "DidCancel");
            Handlers(Prefab<ConflictResolverFrame>(manager), "DidConfirm", "DidCancel");
            ResetDataModal reset = Prefab<ResetDataModal>(manager);
            Alias(reset, "yesButton", "DidPressConfirm");
            reset.transform.Find("disabledYesButtonLabel").SetParent(reset.transform.Find("disabledYesButton"), false);
        }

        internal static T Prefab<T>(RMFrameManager manager) where T : Frame
        {
            return (T)manager.framePrefabs.Find(f => f.GetType() == typeof(T));
        }

        /// <summary>A card of the bundle offer: the item view on a keyless button that the frame wires.</summary>
        static GameObject BundleItem(string name, RarityList rarities)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(Views.PrefabRoot, false);
            go.AddComponent<RectTransform>();
            go.AddComponent<CalvoniaButton>().autoRegister = false;
            MainScene.Set(go.AddComponent<CharacterBundleFrameItem>(), "rarityList", rarities);
            Views.Fill(go.GetComponent<CharacterBundleFrameItem>());
            return go;
        }

        /// <summary>A child with a filled component of an own type, set into the owner's field of that name.</summary>
        internal static T Part<T>(Component owner, string field) where T : Component
        {
            T part = Views.Build<T>(field, owner.transform);
            MainScene.Set(owner, field, part);
            return part;
        }

        /// <summary>An AnimatedToggle, on by default as in the prefab, whose changes go to the owner's handler.</summary>
        static void Toggle(Component owner, string field, string handler)
        {
            Toggle toggle = Part<AnimatedToggle>(owner, field).GetComponent<Toggle>();
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(Bind<UnityAction<bool>>(owner, handler));
        }

        /// <summary>A delegate of type D bound to the owner's method, so Instantiate rebinds it to the copy.</summary>
        internal static D Bind<D>(Component owner, string method) where D : Delegate
        {
            Type[] parameters = typeof(D).GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
            return (D)Delegate.CreateDelegate(typeof(D), owner, owner.GetType().GetMethod(method, parameters));
        }

        /// <summary>Buttons named after and wired to handlers that the inspector wires but that are not DidPress....</summary>
        internal static void Handlers(Component owner, params string[] methods)
        {
            foreach (string method in methods)
            {
                GameObject go = new GameObject(method);
                go.transform.SetParent(owner.transform, false);
                go.AddComponent<Button>().onClick.AddListener(Bind<UnityAction>(owner, method));
            }
        }

        /// <summary>Makes the handler's button a CalvoniaButton with the tutorial key, on a RectTransform the cutout can point at.</summary>
        static void Keyed(Component owner, string handler, string key)
        {
            UnityEngine.Object.DestroyImmediate(owner.transform.Find(handler).gameObject);
            GameObject go = new GameObject(handler);
            go.transform.SetParent(owner.transform, false);
            go.AddComponent<RectTransform>();
            CalvoniaButton button = go.AddComponent<CalvoniaButton>();
            button.buttonKey = key;
            button.onClick.AddListener(Bind<UnityAction>(owner, handler));
        }

        /// <summary>
        /// A CalvoniaButtonGroup over the frame's handler buttons, each a CalvoniaButton (keyed by its handler unless
        /// keyed before), so a tutorial step can lock them all and free the one it points at.
        /// </summary>
        static void Group(Frame frame)
        {
            foreach (Button button in frame.GetComponentsInChildren<Button>(true).Where(b => b.GetType() == typeof(Button) && b.transform.parent == frame.transform && b.name.StartsWith("DidPress")))
            {
                Keyed(frame, button.name, button.name);
            }
            frame.gameObject.AddComponent<CalvoniaButtonGroup>();
        }

        /// <summary>The handlers' buttons sit in the panel object (the field's child) that the frame's code shows and hides, hidden at first.</summary>
        internal static void Panel(Component owner, string field, params string[] handlers)
        {
            Transform panel = owner.transform.Find(field);
            foreach (string handler in handlers)
            {
                owner.transform.Find(handler).SetParent(panel, false);
            }
            panel.gameObject.SetActive(false);
        }

        /// <summary>The field (a Button or GameObject) is the handler's button itself, as in the prefab.</summary>
        internal static void Alias(Component owner, string field, string handler)
        {
            Button button = owner.transform.Find(handler).GetComponent<Button>();
            Replace(owner, field, owner.GetType().GetField(field, Fields).FieldType == typeof(GameObject) ? (object)button.gameObject : button);
        }

        /// <summary>Sets the field, removing the placeholder child Views made for it.</summary>
        internal static void Replace(Component owner, string field, object value)
        {
            Transform placeholder = owner.transform.Find(field);
            if (placeholder != null && !ReferenceEquals(placeholder.gameObject, value) && !(value is Component c && c.transform == placeholder))
            {
                UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
            }
            MainScene.Set(owner, field, value);
        }
    }
}
