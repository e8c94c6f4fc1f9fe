// Stand-in for UnityEngine (engine core): Object with Unity's fake null, Instantiate (deep copy of a
// GameObject tree with references inside the tree remapped), Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = "";
        internal bool destroyed;
        internal bool destroyQueued;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set
            {
                if (this is Component c) c.gameObject.name = value;
                else objectName = value;
            }
        }

        public int GetInstanceID() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of this frame, or after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (!obj || obj.destroyQueued) return;
            if (t > 0)
            {
                Engine.DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t));
                return;
            }
            obj.destroyQueued = true;
            Engine.DestroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here; Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.ownScene = Engine.DdolScene;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        /// <summary>Live objects on active GameObjects (components, or GameObjects themselves).</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            if (type == typeof(GameObject))
            {
                return Engine.Objects.Where(g => !g.destroyed && g.activeInHierarchy).ToArray();
            }
            return Engine.Components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, new ClonePose(position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, new ClonePose(position, rotation));
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null);
        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, new ClonePose(position, rotation));
    }

    internal class ClonePose
    {
        public Vector3 position;
        public Quaternion rotation;

        public ClonePose(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }
    }

    internal sealed class RefEq : IEqualityComparer<object>
    {
        public new bool Equals(object a, object b) => ReferenceEquals(a, b);
        public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
    }

    /// <summary>Copying for Instantiate: Unity's serialized fields of game types, all fields of stand-in types;
    /// [Serializable] plain objects, arrays, lists and dictionaries are copied deeply.</summary>
    internal static class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsCoreBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    if (t.Assembly == stubs || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && Serializable(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            // Jagged arrays, nested lists such as List<List<int>>, and any value type, marked
            // [Serializable] or not, all pass this check, so such fields are copied by Instantiate
            // here, while Unity's serializer does not copy them.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || PlainSerializable(t);
        }

        internal static bool PlainSerializable(Type t) => t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map));
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mo) ? mo : o;
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Delegate d) return Rebind(d, map);
            if (v is Array a)
            {
                var c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(CloneValue(a.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (object e in (IList)v) l.Add(CloneValue(e, map));
                return l;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dc = (IDictionary)Activator.CreateInstance(t);
                map[v] = dc;
                foreach (DictionaryEntry e in (IDictionary)v) dc[e.Key] = CloneValue(e.Value, map);
                return dc;
            }
            // The map holds one copy per source object and the copy is made with the runtime type,
            // so two fields sharing one [Serializable] object still share one copy and a subclass
            // stays a subclass. Unity, without SerializeReference, gives each field its own copy
            // of the declared type.
            if (PlainSerializable(t))
            {
                object c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
                map[v] = c;
                CopyFields(v, c, map);
                return c;
            }
            return v;
        }

        /// <summary>Points delegates whose target was copied at the copy, as Unity's persistent listeners are.</summary>
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate r = null;
            foreach (Delegate x in d.GetInvocationList())
            {
                r = Delegate.Combine(r, x.Target != null && map.TryGetValue(x.Target, out var m) ? Delegate.CreateDelegate(x.GetType(), m, x.Method) : x);
            }
            return r;
        }

        /// <summary>Unity's defaults for serialized fields: "" strings, empty arrays and lists, new [Serializable] objects.</summary>
        internal static void InitDefaults(object o, int depth = 0)
        {
            // Nested defaults stop once depth passes 7; Unity's serialization depth limit is 10.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) != null || f.DeclaringType.Assembly == stubs) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (PlainSerializable(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(t);
                    InitDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }
    }
}
