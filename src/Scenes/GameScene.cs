/*
 * Builds the objects of the Game scene. Build first completes each GameFrame among
 * RMFrameManager's frame prefabs, adds the boat prefabs to the character list, and then creates
 * the camera, input, pool, river, water, effects and shark. Last it creates the ChaserGameManager
 * object and hands it references to all of them. Build reads RMFrameManager.Instance and
 * GameDataManager.Instance, so both must already be set when it runs. The start transform made
 * first is shared: it is the camera's target, the boat's position, the start point and the
 * continue spawn point.
 */
using Lanretor.Input;
using Lanretor.UI;
using RowanMcpaddles;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>The "Game" scene: the run's managers, the camera, the boat, the shark and the river.</summary>
    public static class GameScene
    {
        /// <summary>Unity's built-in "Water" layer.</summary>
        const int Water = 4;

        public static void Build()
        {
            // Only GameFrame prefabs are completed; the other frames are left as they are.
            foreach (Frame frame in RMFrameManager.Instance.framePrefabs)
            {
                if (frame is GameFrame gameFrame)
                {
                    CompleteGameFrame(gameFrame);
                }
            }
            BoatPrefabs.AddTo(GameDataManager.Instance.CharacterList);

            // Created in the order their Awake must run: the camera before InputManager, both and the
            // map before GameManager.
            Transform start = Point("StartPoint", new Vector3(0, 0, 2));
            // The "MainCamera" tag makes this the camera that Unity's Camera.main returns.
            Camera camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // The camera sits 4 up and 7 behind the start point at (0, 0, 2), pitched 25 degrees
            // down toward it.
            camera.transform.position = new Vector3(0, 4, -5);
            camera.transform.rotation = Quaternion.Euler(25, 0, 0);
            SmoothCamera2D smoother = camera.gameObject.AddComponent<SmoothCamera2D>();
            MainScene.Set(smoother, "_target", start);
            smoother.regularOffset = smoother.ultrawideOffset = new Vector3(0, 4, -7);
            // This curve falls linearly from 1 at time 0 to 0 at time 1.
            smoother.curve = AnimationCurve.Linear(0, 1, 1, 0);
            RotateCamera3D rotater = camera.gameObject.AddComponent<RotateCamera3D>();
            rotater.distanceRange = 8;
            rotater.rotateScale = new Vector2(90, 90);
            rotater.roofClamp = new Vector2(0.1f, 0.9f);
            // The rotater starts disabled; the manager receives it at cameraRotater.
            rotater.enabled = false;
            Camera screenshotCamera = new GameObject("ScreenshotCamera").AddComponent<Camera>();
            // The screenshot camera stays inactive here; the manager receives it.
            screenshotCamera.gameObject.SetActive(false);

            new GameObject("InputManager").AddComponent<InputManager>();
            // The returned ObjectRecycler is not kept; its object carries the "ObjectRecycler"
            // tag.
            PoolPrefabs.Build();
            Rowan.MapGeneration.MapSliceManager map = RiverPrefabs.Build();

            // The water follows the camera along the river; boats leaving and entering it splash.
            GameObject water = new GameObject("Water") { layer = Water };
            water.transform.position = new Vector3(0, -0.65f, 0);
            BoxCollider waterBox = water.AddComponent<BoxCollider>();
            waterBox.isTrigger = true;
            // The box is centred at y = -0.65 with a height of 0.7, so it spans y -1.0 to -0.3. It
            // is 40 wide and 80 long.
            waterBox.size = new Vector3(40, 0.7f, 80);
            water.AddComponent<SplashEffect>().ySpawnPos = 0.05f;
            PositionCopierXYZ along = water.AddComponent<PositionCopierXYZ>();
            // Only the z flag is set, whereas the trick bar's copier below sets all three.
            along.z = true;
            along.targetTransform = camera.transform;
            // Its surface (top at the boat's waterline, y = 0) spawns the paddle, body and shark splashes.
            GameObject surface = new GameObject("WaterSurface") { layer = MainScene.RiverEffects };
            surface.transform.SetParent(water.transform, false);
            // The surface centre is at world y = -0.65 + 0.15 = -0.5, and with a height of 1 its
            // box spans y -1.0 to 0.0, so its top is at y = 0.
            surface.transform.localPosition = new Vector3(0, 0.15f, 0);
            BoxCollider surfaceBox = surface.AddComponent<BoxCollider>();
            surfaceBox.isTrigger = true;
            surfaceBox.size = new Vector3(40, 1, 80);
            surface.AddComponent<Lanretor.RowanMcPaddles.RiverEffectsEmitter>();

            ParticleSystem clouds = new GameObject("Clouds").AddComponent<ParticleSystem>();
            Follow(clouds.gameObject, camera.transform);
            Transform fill = Point("FillPosition", new Vector3(0, 2, 4));
            Follow(fill.gameObject, camera.transform);
            TrickBar trickBar = Views.Build<TrickBar>("TrickBar");
            PositionCopierXYZ copier = trickBar.gameObject.AddComponent<PositionCopierXYZ>();
            // The trick bar copies all three axes and gets a LookAt.
            copier.x = copier.y = copier.z = true;
            trickBar.gameObject.AddComponent<LookAt>();

            Transform chaserStart = Point("ChaserStart", new Vector3(0, 0, -10));
            // The shark starts at (0, 0, -10), which is 12 units behind the start point at z = 2.
            Chaser shark = BoatPrefabs.Shark(chaserStart.position);
            GameObject vignette = new GameObject("SharkVignette");
            // The vignette's red colour starts with alpha 0, so it is fully transparent.
            vignette.AddComponent<Image>().color = new Color(1, 0, 0, 0);
            vignette.AddComponent<SharkFlash>();

            // The intro animator sits on the GameManager's object, so its clip events reach it.
            GameObject go = new GameObject("GameManager");
            Animator intro = go.AddComponent<Animator>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            // The "Animate" clip lasts 2 s, with events at 0.1 s, 1 s and 2 s. "AnimateQuick"
            // lasts 0.5 s and has no OnChaserShow event, so the chaser-show step is left out.
            // "AnimateFall" fires only DidFinishRespawn, at its end.
            controller.Add("Animate", 2f, (0.1f, "StartGameAnimation"), (1f, "OnChaserShow"), (2f, "DidFinishIntro"));
            controller.Add("AnimateQuick", 0.5f, (0f, "StartGameAnimation"), (0.5f, "DidFinishIntro"));
            controller.Add("AnimateFall", 1f, (1f, "DidFinishRespawn"));
            intro.runtimeAnimatorController = controller;
            TransformSetter setter = go.AddComponent<TransformSetter>();
            // The intro starts from the left, or from the right for a character with an inverted intro start.
            setter.leftDirection = new TransformSetter.FaceDirection { position = new Vector3(-1.5f, 0, 0), scale = Vector3.one };
            // The two intro sides differ only in x (-1.5 against +1.5); both keep unit scale.
            setter.rightDirection = new TransformSetter.FaceDirection { position = new Vector3(1.5f, 0, 0), scale = Vector3.one };
            ChaserGameManager manager = go.AddComponent<ChaserGameManager>();
            manager.saver = go.AddComponent<ImageSaver>();
            manager.introAnimator = intro;
            // The boat's position and the start point are the same transform, which is also used
            // again as continueSpawnPos.
            manager.startPoint = manager.boatPosition = start;
            manager.mapSliceManager = map;
            manager.cameraSmoother = smoother;
            manager.cameraRotater = rotater;
            manager.screenshotCamera = screenshotCamera;
            manager.fillPosition = fill;
            manager.trickBar = trickBar;
            // The floor transform is at y = -0.55.
            manager.floorTransform = Point("Floor", new Vector3(0, -0.55f, 0));
            // This curve maps time 0 to 0 and time 1 to 1.
            manager.timeCurve = AnimationCurve.Linear(0, 0, 1, 1);
            manager.touchScale = Vector2.one;
            manager.chaser = shark;
            manager.chaserStart = chaserStart;
            manager.continueSpawnPos = start;
            manager.clouds = clouds;
            manager.defaultPatternKey = "default";
            // There are two tiers: one from speed 0 with a force of 0.5, and one from speed 2 with
            // a force of 0.3.
            manager.speedTiers = new System.Collections.Generic.List<Characters.SpeedTier>
            {
                new Characters.SpeedTier { minimumSpeed = 0, speedForce = 0.5f },
                new Characters.SpeedTier { minimumSpeed = 2, speedForce = 0.3f },
            };
        }

        /// <summary>
        /// The game frame's prefab carries the HUD (GameUI) and the "GameUI" tag GameManager looks for;
        /// its pause button is the frame's DidPressPause button.
        /// </summary>
        public static void CompleteGameFrame(GameFrame frame)
        {
            // A frame that already has a GameUI is skipped, so completing the same frame again
            // adds no second HUD and does not touch its tag.
            if (frame.GetComponent<GameUI>() != null)
            {
                return;
            }
            frame.gameObject.tag = "GameUI";
            GameUI ui = frame.gameObject.AddComponent<GameUI>();
            Transform pause = frame.transform.Find("DidPressPause");
            // Without a "DidPressPause" child, pauseButton stays null.
            ui.pauseButton = pause != null ? pause.GetComponent<Button>() : null;
            Views.Fill(ui);
            // These reads follow Views.Fill; the countdown and new-best texts start hidden.
            ui.countdownText.gameObject.SetActive(false);
            ui.newBestText.gameObject.SetActive(false);
        }

        static Transform Point(string name, Vector3 at)
        {
            // A bare transform with no parent and no components, placed at the given world
            // position.
            Transform t = new GameObject(name).transform;
            t.position = at;
            return t;
        }

        static void Follow(GameObject go, Transform target)
        {
            // The follower's target is the main camera in both uses in Build.
            go.AddComponent<CameraFollower>().target = target;
        }
    }
}
