using Common.Audio;
using Lanretor.Events;
using UnityEngine;

namespace Scenes
{
    /// <summary>The first scene: SystemRoot, GameDataManager, AudioManager and LoadingSceneRoot.</summary>
    public static class MainScene
    {
        /// <summary>
        /// Physics layers the code names or sets (Paddle.cs: 26, RiverEffectsEmitter.cs: 25), and the one of the
        /// rower's limbs and the shark's segments.
        /// </summary>
        public const int Obstacles = 8, MovingObstacle = 9, RiverEffects = 25, Paddle = 26, BodyParts = 27;

        public static void Build()
        {
            ProjectSettings();

            EventManager events = new GameObject("EventManager").AddComponent<EventManager>();
            Object.DontDestroyOnLoad(events.gameObject);

            GameObject root = new GameObject("SystemRoot");
            Object.DontDestroyOnLoad(root);

            GameDataManager data = new GameObject("GameDataManager").AddComponent<GameDataManager>();
            data.transform.SetParent(root.transform, false);
            Set(data, "_characterList", Data.Load<CharacterList>("Characters.json"));
            Set(data, "_trialCharacters", Data.Load<TrialCharacterList>("TrialCharacterList.json"));
            Set(data, "_powerupList", Data.Load<CharacterStuntPowerupList>("CharacterStuntPowerupList.json"));

            AudioManager audio = Views.Build<AudioManager>("AudioManager", root.transform);

            LoadingSceneRoot loading = Views.Build<LoadingSceneRoot>("LoadingSceneRoot", root.transform);
            loading.transform.Find("root").gameObject.SetActive(false);

            SystemRoot system = Views.Build<SystemRoot>("System", root.transform);
            Set(system, "gameDataManager", data);
            Set(system, "audioManager", audio);
            Set(system, "loading", loading);
        }

        /// <summary>Tags are free strings here; layer names and the collision matrix are set once.</summary>
        static void ProjectSettings()
        {
            LayerMask.SetLayerName(Obstacles, "Obstacles");
            LayerMask.SetLayerName(MovingObstacle, "MovingObstacle");
            LayerMask.SetLayerName(RiverEffects, "RiverEffects");
            LayerMask.SetLayerName(Paddle, "Paddle");
            LayerMask.SetLayerName(BodyParts, "BodyParts");
            // Paddles, limbs and shark segments meet only the river effects emitter, the emitter only them.
            for (int layer = 0; layer < 32; layer++)
            {
                Physics.IgnoreLayerCollision(Paddle, layer, layer != RiverEffects);
                Physics.IgnoreLayerCollision(BodyParts, layer, layer != RiverEffects);
                Physics.IgnoreLayerCollision(RiverEffects, layer, layer != Paddle && layer != BodyParts);
            }
        }

        /// <summary>Sets a serialized field by name, as the inspector would.</summary>
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
