using System;
using Characters;
using Lanretor.RowanMcPaddles;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The boat characters (a DragBoat prefab per character of the CharacterList, with its in-game skins)
    /// and the shark.
    /// </summary>
    public static class BoatPrefabs
    {
        /// <summary>Gives every character without one its game prefab and each skin its in-game skin.</summary>
        public static void AddTo(CharacterList list)
        {
            foreach (CharacterData character in list.Characters)
            {
                if (character.gamePrefab == null)
                {
                    character.gamePrefab = Boat(character.key);
                }
                foreach (CharacterSkinData skin in character.skins)
                {
                    if (skin.ingameSkin == null)
                    {
                        skin.ingameSkin = Skin(character.key, skin.key);
                        skin.ingameSkin.rarity = skin.rarity;
                    }
                }
            }
        }

        /// <summary>
        /// The boat: kinematic Rigidbody (its death body), a box collider that meets obstacles, a coin and
        /// powerup collector, splashers for the water, accessory points, tricks, two wakes, two paddles and
        /// the rower's limbs.
        /// </summary>
        static GameObject Boat(string key)
        {
            GameObject go = new GameObject("boat_" + key);
            go.transform.SetParent(Views.PrefabRoot, false);
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 2);
            go.AddComponent<Splasher>().playSfx = true;
            go.AddComponent<ExitSplasher>().exitSplashEffect = "particle_water_exit_splash";
            go.AddComponent<CharacterSkinPlacer>();
            foreach (AccessoryLocation location in Enum.GetValues(typeof(AccessoryLocation)))
            {
                Child(go, location.ToString(), new Vector3(0, 1, 0)).AddComponent<AccessoryPoint>().accessoryLocation = location;
            }
            Trick trick = go.AddComponent<Trick>();
            trick.up = TrickData("TrickUp");
            trick.left = TrickData("TrickLeft");
            trick.down = TrickData("TrickDown");
            trick.right = TrickData("TrickRight");
            trick.trickKeys = new[] { "particle_trick_1", "particle_trick_2", "particle_trick_3" };

            DragBoat boat = go.AddComponent<DragBoat>();
            boat.deathBody = body;
            boat.boatRoot = go.transform;
            boat.rower = Child(go, "rower", new Vector3(0, 0.5f, 0)).transform;
            boat.trick = trick;
            Views.Fill(boat);
            AddPaddle(boat, "PaddleLeft", -0.7f, 0f);
            AddPaddle(boat, "PaddleRight", 0.7f, 0.5f);
            AddRagdoll(boat);

            GameObject collector = Child(go, "Collector", Vector3.zero);
            BoxCollider area = collector.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.size = new Vector3(3, 2, 3);
            CoinCollector coins = collector.AddComponent<CoinCollector>();
            coins.boat = boat;
            coins.collectorRoot = collector.transform;
            collector.AddComponent<PowerupCollector>().boat = boat;

            GameObject wake = Child(go, "Wake", Vector3.zero);
            WakeMaker maker = wake.AddComponent<WakeMaker>();
            maker.meshFilter = wake.AddComponent<MeshFilter>();
            maker.target = go.transform;
            maker.waveWidth = 0.3f;
            maker.spacing = 0.1f;
            maker.curve = AnimationCurve.Linear(0, 1, 1, 0);
            wake.AddComponent<WakerFollower>().transforms = new[] { go.transform };

            GameObject active = Child(go, "ActiveWake", new Vector3(0, 0, -1));
            active.AddComponent<MeshFilter>();
            active.AddComponent<ActiveWake>().wakeCurve = AnimationCurve.Linear(0, 1, 1, 0);
            return go;
        }

        /// <summary>A paddle blade above the water that dips below its surface once a stroke while the boat rows.</summary>
        static void AddPaddle(DragBoat boat, string name, float x, float phase)
        {
            GameObject go = Body<Paddle>(boat.gameObject, name, new Vector3(x, 0.3f, 0), MainScene.Paddle, new Vector3(0.15f, 0.3f, 0.4f)).gameObject;
            Dip stroke = go.AddComponent<Dip>();
            stroke.boat = boat;
            stroke.depth = 0.35f;
            stroke.phase = phase;
        }

        /// <summary>
        /// The rower's limbs, all above the water while the rower sits in the boat; once the boat dies the body
        /// falls in and comes back up.
        /// </summary>
        static void AddRagdoll(DragBoat boat)
        {
            Limb(boat.rower, "Torso", RagdollBodyRegion.Torso, new Vector3(0, 0.1f, 0), new Vector3(0.4f, 0.5f, 0.3f));
            Limb(boat.rower, "Head", RagdollBodyRegion.Head, new Vector3(0, 0.5f, 0), Vector3.one * 0.25f);
            Limb(boat.rower, "ArmLeft", RagdollBodyRegion.Arm, new Vector3(-0.3f, 0.2f, 0), new Vector3(0.15f, 0.4f, 0.15f));
            Limb(boat.rower, "ArmRight", RagdollBodyRegion.Arm, new Vector3(0.3f, 0.2f, 0), new Vector3(0.15f, 0.4f, 0.15f));
            Limb(boat.rower, "LegLeft", RagdollBodyRegion.Leg, new Vector3(-0.1f, -0.25f, 0.1f), new Vector3(0.15f, 0.3f, 0.15f));
            Limb(boat.rower, "LegRight", RagdollBodyRegion.Leg, new Vector3(0.1f, -0.25f, 0.1f), new Vector3(0.15f, 0.3f, 0.15f));
            Dip fall = boat.rower.gameObject.AddComponent<Dip>();
            fall.boat = boat;
            fall.whileDead = true;
            fall.depth = 1f;
            fall.period = 3f;
        }

        static void Limb(Transform rower, string name, RagdollBodyRegion region, Vector3 at, Vector3 size)
        {
            Body<RagdollBodyPart>(rower.gameObject, name, at, MainScene.BodyParts, size).SetRegion(region);
        }

        /// <summary>A child on the layer with a box collider of that size and the component that meets the water with it.</summary>
        static T Body<T>(GameObject parent, string name, Vector3 at, int layer, Vector3 size) where T : Component
        {
            GameObject go = Child(parent, name, at);
            go.layer = layer;
            go.AddComponent<BoxCollider>().size = size;
            return go.AddComponent<T>();
        }

        static TrickData TrickData(string trigger)
        {
            return new TrickData { trickDuration = 0.3f, trickTriggerKey = trigger };
        }

        /// <summary>A skin puts an accessory named after it on the head; the default skin puts none.</summary>
        static CharacterSkin Skin(string character, string key)
        {
            CharacterSkin skin = ScriptableObject.CreateInstance<CharacterSkin>();
            skin.name = skin.skinKey = key;
            skin.ClearTextureTargets();
            skin.ClearObjectTargets();
            if (key != "default")
            {
                GameObject accessory = new GameObject(character + "_" + key);
                accessory.transform.SetParent(Views.PrefabRoot, false);
                skin.AddObjectTarget(new ObjectTarget(AccessoryLocation.Head) { prefab = accessory });
            }
            return skin;
        }

        /// <summary>
        /// The shark: its animator plays the show and attack clips whose events (SharkEvent) enable the
        /// bite and play the sounds; its model's segments swim in and out of the water while it follows the boat.
        /// </summary>
        public static Chaser Shark(Vector3 at)
        {
            GameObject go = new GameObject("Shark");
            go.transform.position = at;
            Animator animator = go.AddComponent<Animator>();
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.Add("Show", 0.5f, (0f, "PlaySplashSound"));
            controller.Add("Attack", 1f, (0.3f, "BeginAttack"), (0.3f, "PlayChompSound"), (0.8f, "EndAttack"));
            animator.runtimeAnimatorController = controller;
            Chaser chaser = go.AddComponent<Chaser>();
            chaser.animator = animator;
            chaser.model = Child(go, "Model", Vector3.zero);
            go.AddComponent<SharkEvent>().chaser = chaser;
            go.AddComponent<Rigidbody>().isKinematic = true;
            for (int i = 0; i < 3; i++)
            {
                GameObject segment = Body<ChaserBodyPart>(chaser.model, "Segment" + i, new Vector3(0, 0.3f, -0.7f * i), MainScene.BodyParts, new Vector3(0.5f, 0.4f, 0.6f)).gameObject;
                Dip swim = segment.AddComponent<Dip>();
                swim.chaser = chaser;
                swim.depth = 0.6f;
                swim.period = 2f;
                swim.phase = 0.2f * i;
            }
            return chaser;
        }

        static GameObject Child(GameObject parent, string name, Vector3 at)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = at;
            return go;
        }
    }
}
