// The start program: plays the engine player's part. It registers the scene builders, boots the first
// scene and runs the command language of README.md from standard input until `quit` or end of input.
//
// Scene builders are found by reflection: a static class `Scenes.SceneBuilders` in the Game assembly with a
// static `Register()` method (which calls Player.RegisterScene for each scene) and a static string field or
// property `FirstScene` naming the scene to boot. Without that class the host runs with an empty world.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    static readonly Assembly engine = typeof(GameObject).Assembly;

    public static int Main()
    {
        Player.Reset();
        try
        {
            Type builders = Assembly.Load("Game").GetType("Scenes.SceneBuilders");
            builders?.GetMethod("Register", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
            var first = (string)(builders?.GetField("FirstScene")?.GetValue(null) ?? builders?.GetProperty("FirstScene")?.GetValue(null));
            if (first != null)
            {
                Player.Boot(first);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: start: " + (e.InnerException ?? e));
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            if (a[0] == "quit") break;
            try
            {
                Run(a);
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {line}: {e.Message}");
            }
        }
        return 0;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] a)
    {
        switch (a[0])
        {
            case "frames":
                Player.Frames(int.Parse(a[1]));
                break;
            case "wait":
                Player.Wait(F(a[1]));
                break;
            case "tap":
                Player.Touch(new Vector2(F(a[1]), F(a[2])), TouchPhase.Began);
                Player.Step();
                Player.Touch(new Vector2(F(a[1]), F(a[2])), TouchPhase.Ended);
                Player.Step();
                break;
            case "drag":
                var p1 = new Vector2(F(a[1]), F(a[2]));
                var p2 = new Vector2(F(a[3]), F(a[4]));
                int n = Math.Max(1, int.Parse(a[5]));
                Player.Touch(p1, TouchPhase.Began);
                Player.Step();
                for (int i = 1; i <= n; i++)
                {
                    Player.Touch(Vector2.Lerp(p1, p2, i / (float)n), TouchPhase.Moved);
                    Player.Step();
                }
                Player.Touch(p2, TouchPhase.Ended);
                Player.Step();
                break;
            case "key":
                Player.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                Player.Step();
                break;
            case "click":
                Component button = Widgets("UnityEngine.UI.Button", a[1]).FirstOrDefault(b => (bool)(Prop(b, "interactable") ?? true));
                if (button == null) throw new Exception("no active interactable button " + a[1]);
                button.GetType().GetMethod("Press").Invoke(button, null);
                Player.Step();
                break;
            case "toggle":
                SetWidget("UnityEngine.UI.Toggle", a[1], "isOn", a[2] == "on");
                break;
            case "slide":
                SetWidget("UnityEngine.UI.Slider", a[1], "value", F(a[2]));
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine("error: unknown command " + a[0]);
                break;
        }
    }

    static object Prop(object o, string name) => o.GetType().GetProperty(name)?.GetValue(o);

    static void SetWidget(string type, string name, string prop, object value)
    {
        Component w = Widgets(type, name).FirstOrDefault() ?? throw new Exception("no active " + type + " " + name);
        w.GetType().GetProperty(prop).SetValue(w, value);
        Player.Step();
    }

    /// <summary>Active, enabled components of that engine type and object name, top of the drawing order first.</summary>
    static IEnumerable<Component> Widgets(string typeName, string name)
    {
        Type t = engine.GetType(typeName);
        return t == null ? Enumerable.Empty<Component>() : Top(UnityEngine.Object.FindObjectsOfType(t).Cast<Component>()
            .Where(c => c.name == name && (!(c is Behaviour b) || b.enabled)));
    }

    /// <summary>Later roots and later siblings draw on top, as in a Unity canvas.</summary>
    static IEnumerable<Component> Top(IEnumerable<Component> list) => list.OrderByDescending(c => Order(c.transform), Comparer<List<int>>.Create(Compare));

    static List<int> Order(Transform t)
    {
        var path = new List<int>();
        for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
        path.Insert(0, t.gameObject.GetInstanceID());
        return path;
    }

    static int Compare(List<int> x, List<int> y)
    {
        for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
        {
            if (x[i] != y[i]) return x[i].CompareTo(y[i]);
        }
        return x.Count.CompareTo(y.Count);
    }

    static bool IsFrame(Type t)
    {
        for (; t != null; t = t.BaseType)
        {
            if (t.Name == "Frame") return true;
        }
        return false;
    }

    static void Screen()
    {
        var frames = Top(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => IsFrame(m.GetType()))).ToList();
        if (frames.Count == 0) Console.WriteLine("(no frames shown)");
        Type text = engine.GetType("UnityEngine.UI.Text"), button = engine.GetType("UnityEngine.UI.Button");
        foreach (Component f in frames)
        {
            Console.WriteLine($"frame {f.name} ({f.GetType().Name})");
            foreach (Component c in f.GetComponentsInChildren<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                if (text != null && text.IsInstanceOfType(c)) Console.WriteLine($"  text {c.name}: {Prop(c, "text")}");
                else if (button != null && button.IsInstanceOfType(c)) Console.WriteLine($"  button {c.name}");
            }
        }
    }
}
