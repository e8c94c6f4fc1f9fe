using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// Builds the blank placeholder views that Unity's prefabs would hold: one child per empty serialized
    /// engine-widget field (Text, Image, Button, Toggle, Slider, GameObject, Transform, Animator,
    /// ParticleSystem ...), named after the field, and one Button per public parameterless DidPress...
    /// handler a player can press (on a frame, the frame's own), named after the handler and wired to it.
    /// Art stays blank.
    /// </summary>
    public static class Views
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static Transform prefabRoot;

        /// <summary>
        /// An inactive holder for prefab templates, kept across scene loads, so that templates never wake
        /// and copies made from them do.
        /// </summary>
        public static Transform PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                {
                    GameObject root = new GameObject("Prefabs");
                    root.SetActive(false);
                    UnityEngine.Object.DontDestroyOnLoad(root);
                    prefabRoot = root.transform;
                }
                return prefabRoot;
            }
        }

        /// <summary>A new object named <paramref name="name"/> with a filled component of type T.</summary>
        public static T Build<T>(string name, Transform parent = null) where T : Component
        {
            return (T)Build(typeof(T), name, parent);
        }

        public static Component Build(Type type, string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            Component c = go.AddComponent(type);
            Fill(c);
            return c;
        }

        /// <summary>A prefab template under <see cref="PrefabRoot"/>.</summary>
        public static T Prefab<T>(string name) where T : Component
        {
            return Build<T>(name, PrefabRoot);
        }

        /// <summary>Gives each empty engine-widget field its child and wires the DidPress handlers.</summary>
        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsWidget(f.FieldType) && f.GetValue(c) as UnityEngine.Object == null)
                    {
                        f.SetValue(c, Child(c.transform, f.Name, f.FieldType));
                    }
                }
            }
            foreach (MethodInfo m in c.GetType().GetMethods().Where(m => m.Name.StartsWith("DidPress") && m.GetParameters().Length == 0 && Pressable(c, m)))
            {
                if (c.transform.Find(m.Name) == null)
                {
                    Button button = Child(c.transform, m.Name, typeof(Button)) as Button;
                    // Bound to the component itself, so Instantiate rebinds the copy's button to the copy.
                    button.onClick.AddListener((UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), c, m));
                }
            }
        }

        /// <summary>
        /// A frame's view gets buttons only for its own handlers (the scene code adds an inherited one where
        /// the frame's code uses it as a way on); the hardware back reaches DidPressAndroidBack, no button.
        /// </summary>
        static bool Pressable(Component c, MethodInfo m)
        {
            return !(c is Lanretor.UI.Frame) || (m.DeclaringType == c.GetType() && m.Name != "DidPressAndroidBack");
        }

        static bool IsWidget(Type t)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly && !t.IsAbstract);
        }

        static object Child(Transform parent, string name, Type type)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return type == typeof(GameObject) ? go : (object)go.AddComponent(type);
        }
    }
}
