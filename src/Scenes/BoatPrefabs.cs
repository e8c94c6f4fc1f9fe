using System;
using Characters;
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
        /// powerup collector, splashers for the water, accessory points, tricks and two wakes.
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
        /// bite and play the sounds.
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
