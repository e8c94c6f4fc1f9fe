// Stand-in for UnityEngine.SceneManagement (engine core): scenes are built by code registered with
// Player.RegisterScene; loads happen at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly string name;
        public readonly int handle = ++nextHandle;
        public bool loaded = true;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        /// <summary>
        /// Unity gives the scene's index in the build settings, and -1 only for scenes not listed
        /// there; this stub always returns -1.
        /// </summary>
        public int buildIndex => -1;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            SceneData d = data;
            return Engine.Objects.Where(g => !g.destroyed && g.transform.parent == null && g.ownScene == d).ToArray();
        }

        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly List<AsyncOperation> queue = new List<AsyncOperation>();
        internal static SceneData active;

        static SceneManager()
        {
            Reset();
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => loaded.Count;

        public static Scene GetActiveScene() => new Scene(active);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            active = scene.data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>Queues the load; it runs in the scene phase at the end of a frame. Unknown names log an error and return null.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation { perform = () => LoadNow(sceneName, mode) };
            queue.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity also refuses to unload the last loaded scene, logging an error and returning
            // null; this stub has no such check, so any loaded scene, the last one included, is
            // queued for unloading.
            if (!scene.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation { perform = () => Unload(scene.data) };
            queue.Add(op);
            return op;
        }

        internal static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    if (s != Engine.DdolScene) Unload(s);
                }
            }
            var data = new SceneData(sceneName);
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null)
            {
                active = data;
                Time.levelLoadTime = Time.timeD;
            }
            Engine.NewSceneTarget = data;
            Engine.DeferDepth++;
            try
            {
                builders[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.DeferDepth--;
                Engine.NewSceneTarget = null;
            }
            Engine.FlushPending();
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        static void Unload(SceneData s)
        {
            foreach (GameObject g in new Scene(s).GetRootGameObjects()) Engine.DestroyNow(g);
            s.loaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.FirstOrDefault(x => x != Engine.DdolScene);
            sceneUnloaded?.Invoke(new Scene(s));
        }

        /// <summary>Runs queued loads in order; one held by allowSceneActivation = false stops at 0.9 and holds the rest.</summary>
        internal static void RunQueue()
        {
            while (queue.Count > 0)
            {
                AsyncOperation op = queue[0];
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    return;
                }
                queue.RemoveAt(0);
                op.perform();
                op.Finish();
            }
        }

        internal static void Reset()
        {
            loaded.Clear();
            queue.Clear();
            active = new SceneData("");
            loaded.Add(active);
        }
    }
}
