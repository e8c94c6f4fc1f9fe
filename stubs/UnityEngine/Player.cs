// Stand-in for the Unity engine core: the player loop a host or a test drives (Player), and the engine's
// internal state (Engine): objects, messages by reflection, activation, destruction, Instantiate, coroutines.
//
// One Step() is one frame of 1/60 s unscaled time:
//   input for the frame; Time advances (deltaTime = 1/60 × timeScale); Start for new behaviours;
//   fixed steps of fixedDeltaTime while the scaled time allows (none at timeScale 0): FixedUpdate, then
//   Player.OnFixedStep (physics), then WaitForFixedUpdate coroutines; Start; Update; Player.OnUpdate;
//   coroutines (null, WaitForSeconds, AsyncOperation, Coroutine, CustomYieldInstruction); Invoke timers and
//   delayed Destroy; LateUpdate; WaitForEndOfFrame coroutines; the destroy queue; queued scene loads.
// Messages are found by reflection (private included; the most-derived declaration only) and sent to every
// enabled component that declares them. Exceptions thrown by scripts are logged (Debug.LogException), as Unity does.
// Awake and OnEnable run at AddComponent, Instantiate and SetActive(true); while a scene builder runs (and while
// Instantiate copies a tree) they wait until it returns, so builders can set fields before Awake, as a scene would.
// For the physics and animation stand-ins: Engine.Dispatch(gameObject, "OnTriggerEnter", collider) sends a message
// to every MonoBehaviour of an active object (disabled ones too, as Unity does for trigger/collision messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Stand-ins clear their static state here; subscriptions survive Reset.</summary>
        public static event Action OnReset;

        /// <summary>Each frame after the scripts' Update (tweens, timers, animators, ads).</summary>
        public static event Action OnUpdate;

        /// <summary>Each fixed step after the scripts' FixedUpdate (physics).</summary>
        public static event Action OnFixedStep;

        /// <summary>Destroys every object (OnDisable/OnDestroy are sent), clears engine state, seeds Random with 0, raises OnReset.</summary>
        public static void Reset()
        {
            foreach (GameObject g in Engine.Objects.ToArray())
            {
                if (!g.destroyed && g.transform.parent == null) Engine.DestroyNow(g);
            }
            // Objects made by OnDestroy handlers during the teardown are dropped as destroyed too.
            Engine.Objects.ForEach(g => g.destroyed = true);
            Engine.Components.ForEach(c => c.destroyed = true);
            Engine.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Random.InitState(0);
            OnReset?.Invoke();
        }

        /// <summary>Registers the code that builds a scene; SceneManager loads run it.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.builders[name] = build;

        /// <summary>Loads the first scene (Single) now; its Start calls come with the first Step.</summary>
        public static void Boot(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            SceneManager.RunQueue();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>Steps frames for that much unscaled time.</summary>
        public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds * 60f - 1e-3f));

        /// <summary>Adds a touch to the next frame's input (finger 0 also drives mouse button 0).</summary>
        public static void Touch(Vector2 pos, TouchPhase phase, int fingerId = 0) => Input.pending.Add(new Touch { fingerId = fingerId, position = pos, phase = phase });

        /// <summary>Presses a key for the next frame (GetKeyDown and GetKey; GetKeyUp the frame after).</summary>
        public static void Key(KeyCode key) => Input.pendingKeys.Add(key);

        public static void Step()
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.dt = FrameTime;
            Time.unscaledD += FrameTime;
            // realtimeSinceStartup grows by the same fixed frame time as the others, not by
            // wall-clock time as in Unity.
            Time.realtimeD += FrameTime;
            Time.timeD += FrameTime * Time.timeScale;
            Engine.StartPhase();
            if (Time.timeD - Time.fixedD > Time.maximumDeltaTime) Time.fixedD = Time.timeD - Time.maximumDeltaTime;
            while (Time.fixedDeltaTime > 0 && Time.fixedD + Time.fixedDeltaTime <= Time.timeD + 1e-7)
            {
                Time.fixedD += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Engine.Each(m => m.FixedUpdate);
                    OnFixedStep?.Invoke();
                    Engine.Resume(c => c.wait is WaitForFixedUpdate);
                }
                finally
                {
                    Time.inFixed = false;
                }
            }
            if (Time.fixedDeltaTime <= 0) Time.fixedD = Time.timeD;
            Engine.StartPhase();
            Engine.Each(m => m.Update);
            OnUpdate?.Invoke();
            Engine.Resume(Engine.MainReady);
            Engine.RunTimers();
            Engine.Each(m => m.LateUpdate);
            Engine.Resume(c => c.wait is WaitForEndOfFrame);
            Engine.RunDestroyQueue();
            SceneManager.RunQueue();
        }
    }

    internal sealed class MessageSet
    {
        static readonly Dictionary<Type, MessageSet> cache = new Dictionary<Type, MessageSet>();
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;

        public static MessageSet For(Type t)
        {
            if (!cache.TryGetValue(t, out var s))
            {
                cache[t] = s = new MessageSet
                {
                    Awake = M(t, "Awake"), OnEnable = M(t, "OnEnable"), Start = M(t, "Start"), Update = M(t, "Update"),
                    LateUpdate = M(t, "LateUpdate"), FixedUpdate = M(t, "FixedUpdate"), OnDisable = M(t, "OnDisable"), OnDestroy = M(t, "OnDestroy")
                };
            }
            return s;
        }

        static MethodInfo M(Type t, string name)
        {
            MethodInfo m = Engine.FindMethod(t, name);
            return m != null && m.GetParameters().Length == 0 ? m : null;
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<GameObject> Pending = new List<GameObject>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<Object, double>> DelayedDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static int DeferDepth;
        internal static SceneData NewSceneTarget;
        internal static SceneData DdolScene = new SceneData("DontDestroyOnLoad");
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static SceneData NewObjectScene => NewSceneTarget ?? SceneManager.active;

        internal static void Clear()
        {
            Objects.Clear();
            Components.Clear();
            Pending.Clear();
            DestroyQueue.Clear();
            DelayedDestroys.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            DeferDepth = 0;
            NewSceneTarget = null;
            DdolScene = new SceneData("DontDestroyOnLoad");
        }

        /// <summary>The most-derived instance method of that name (any access) with at most one parameter.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            return methods[key] = found;
        }

        /// <summary>Calls a message on the target if it has one; an IEnumerator result is started as a coroutine.</summary>
        internal static bool Call(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            Run(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            return true;
        }

        static void Run(object target, MethodInfo m, object[] args = null)
        {
            try
            {
                object r = m.Invoke(target, args);
                // Any message that returns an IEnumerator is started as a coroutine, Update,
                // LateUpdate and FixedUpdate included. Unity rejects those three as coroutines
                // with a script error.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, m.Name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>For the physics and animation stand-ins: sends a message to all MonoBehaviours of an active object.</summary>
        internal static void Dispatch(GameObject go, string message, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed) Call(c, message, arg);
            }
        }

        internal static Component AddRaw(GameObject go, Type type)
        {
            if (go.components.Count > 0 && typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) && !(go.transform is RectTransform) ? ReplaceTransform(go) : go.transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            c.msgs = MessageSet.For(type);
            go.components.Add(c);
            Components.Add(c);
            return c;
        }

        static RectTransform ReplaceTransform(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { go = go, msgs = MessageSet.For(typeof(RectTransform)) };
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.children = old.children;
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform c in rt.children) c.parentT = rt;
            go.components[0] = rt;
            Components.Add(rt);
            old.destroyed = true;
            return rt;
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            if (!go.deferred)
            {
                foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.</summary>
        internal static void RefreshComponent(Component c)
        {
            if (c.destroyed || c.go.deferred) return;
            if (!c.go.activeInHierarchy)
            {
                if (c.enabledState)
                {
                    c.enabledState = false;
                    if (c.msgs.OnDisable != null) Run(c, c.msgs.OnDisable);
                }
                if (c is MonoBehaviour mb) StopCoroutines(co => co.owner == mb);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                if (c.msgs.Awake != null) Run(c, c.msgs.Awake);
                if (c.destroyed || !c.go.activeInHierarchy) return;
            }
            bool want = !(c is Behaviour b) || b.enabled;
            if (want && !c.enabledState)
            {
                c.enabledState = true;
                if (c.msgs.OnEnable != null) Run(c, c.msgs.OnEnable);
            }
            else if (!want && c.enabledState)
            {
                c.enabledState = false;
                if (c.msgs.OnDisable != null) Run(c, c.msgs.OnDisable);
            }
        }

        /// <summary>Runs the Awake/OnEnable held back while a scene was built or a tree copied.</summary>
        internal static void FlushPending()
        {
            if (DeferDepth > 0) return;
            GameObject[] list = Pending.ToArray();
            Pending.Clear();
            foreach (GameObject g in list) g.deferred = false;
            foreach (GameObject g in list)
            {
                if (g.destroyed) continue;
                foreach (Component c in g.components.ToArray()) RefreshComponent(c);
            }
        }

        internal static void StartPhase()
        {
            foreach (Component c in Components.ToArray())
            {
                if (c.started || !c.enabledState || c.destroyed) continue;
                c.started = true;
                if (c.msgs.Start != null) Run(c, c.msgs.Start);
            }
        }

        internal static void Each(Func<MessageSet, MethodInfo> pick)
        {
            foreach (Component c in Components.ToArray())
            {
                if (!c.started || !c.enabledState || c.destroyed) continue;
                MethodInfo m = pick(c.msgs);
                if (m != null) Run(c, m);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (o is GameObject go)
            {
                List<GameObject> all = go.Descendants(true).ToList();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) Disable(c);
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) Kill(c);
                    g.destroyed = true;
                }
                go.transform.parentT?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (o is Component comp)
            {
                Disable(comp);
                Kill(comp);
                comp.go.components.RemoveAll(x => ReferenceEquals(x, comp));
            }
            else
            {
                Call(o, "OnDisable", null);
                Call(o, "OnDestroy", null);
                o.destroyed = true;
            }
        }

        static void Disable(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            if (c.msgs.OnDisable != null) Run(c, c.msgs.OnDisable);
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(co => co.owner == mb);
                Invokes.RemoveAll(i => i.owner == mb);
            }
            if (c.awoken && c.msgs.OnDestroy != null) Run(c, c.msgs.OnDestroy);
            c.destroyed = true;
        }

        internal static void RunDestroyQueue()
        {
            while (DestroyQueue.Count > 0)
            {
                Object[] batch = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            Objects.RemoveAll(g => g.destroyed);
            Components.RemoveAll(c => c.destroyed);
        }

        internal static void RunTimers()
        {
            double now = Time.timeD + 1e-7;
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                if (!Invokes.Contains(e) || now < e.due) continue;
                if (e.repeat > 0) e.due += e.repeat;
                else Invokes.Remove(e);
                if (!e.owner) Invokes.Remove(e);
                else if (!Call(e.owner, e.method, null)) Debug.LogError($"Trying to Invoke method: {e.owner.GetType().Name}.{e.method} couldn't be called.");
            }
            var due = DelayedDestroys.Where(d => now >= d.Value).ToList();
            DelayedDestroys.RemoveAll(d => now >= d.Value);
            due.ForEach(d => Object.Destroy(d.Key));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            co.stack.Push(routine);
            Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (match(c)) c.done = true;
            }
        }

        /// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs nested at once.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (Coroutine waiter in Coroutines.ToArray())
                    {
                        if (waiter.wait == co && !waiter.done)
                        {
                            waiter.wait = null;
                            Advance(waiter);
                        }
                    }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator inner)
                {
                    co.stack.Push(inner);
                    continue;
                }
                co.wait = y;
                co.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.waitUntil = Time.timeD + w.seconds;
                return;
            }
        }

        internal static bool MainReady(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _:
                case WaitForFixedUpdate _:
                    return false;
                case WaitForSeconds _:
                    return c.waitFrame < Time.frameCount && Time.timeD + 1e-7 >= c.waitUntil;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return c.waitFrame < Time.frameCount;
            }
        }

        internal static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (ready(co))
                {
                    co.wait = null;
                    Advance(co);
                }
            }
            Coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Instantiate: copies the tree (or a ScriptableObject), remapping references inside it, then wakes the copy.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldStays, ClonePose pose)
        {
            var map = new Dictionary<object, object>(new RefEq());
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                Cloner.CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                Call(copy, "Awake", null);
                Call(copy, "OnEnable", null);
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            DeferDepth++;
            try
            {
                root = CloneTree(src, null, map);
                foreach (var kv in map.ToArray())
                {
                    if (kv.Key is Component sc && !(sc is Transform)) Cloner.CopyFields(sc, kv.Value, map);
                }
            }
            finally
            {
                DeferDepth--;
            }
            root.name = src.name + "(Clone)";
            Transform t = root.transform;
            if (pose != null)
            {
                if (parent != null) t.SetParent(parent, false);
                t.position = pose.position;
                t.rotation = pose.rotation;
            }
            else
            {
                if (parent == null || worldStays)
                {
                    t.localPosition = src.transform.position;
                    t.localRotation = src.transform.rotation;
                }
                if (parent != null) t.SetParent(parent, worldStays);
            }
            FlushPending();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.SetActiveRaw(src.activeSelf);
            map[src] = g;
            Transform st = src.transform, gt = g.transform;
            if (st is RectTransform srt)
            {
                var rt = (RectTransform)AddRaw(g, typeof(RectTransform));
                rt.sizeDelta = srt.sizeDelta;
                rt.pivot = srt.pivot;
                rt.anchorMin = srt.anchorMin;
                rt.anchorMax = srt.anchorMax;
                rt.offsetMin = srt.offsetMin;
                rt.offsetMax = srt.offsetMax;
                gt = rt;
            }
            gt.localPos = st.localPos;
            gt.localRot = st.localRot;
            gt.localScl = st.localScl;
            map[st] = gt;
            if (parent != null)
            {
                gt.parentT = parent.transform;
                parent.transform.children.Add(gt);
            }
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component n = AddRaw(g, c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (Transform child in st.children.ToArray()) CloneTree(child.gameObject, g, map);
            return g;
        }
    }
}
