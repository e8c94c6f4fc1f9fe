/*
 * Acts as a player on the running scene and reads back what is shown. Tap, Drag and Key feed input
 * through Player and run one Player.Step after each touch phase or key, so every action's effects
 * happen before the next call. Click, Toggle and Slide find enabled widgets by name among active
 * objects and act on the first one in drawing order, which Top gets by sorting on each object's
 * hierarchy path from Order and Compare. Screen uses the same order to list frames top first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanretor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
    /// <summary>
    /// What a player does, as the host's commands and the tests say it: taps, drags, keys, and presses on
    /// the shown widgets by name, top of the drawing order first; and a listing of the shown frames.
    /// </summary>
    public static class Driver
    {
        public static void Tap(Vector2 at)
        {
            // Began and Ended fall in separate steps, so a tap spans two frames at one point.
            Player.Touch(at, TouchPhase.Began);
            Player.Step();
            Player.Touch(at, TouchPhase.Ended);
            Player.Step();
        }

        public static void Drag(Vector2 from, Vector2 to, int frames)
        {
            // Counts below 1 become 1, so the loop runs and i / frames never divides by zero.
            frames = Math.Max(1, frames);
            Player.Touch(from, TouchPhase.Began);
            Player.Step();
            for (int i = 1; i <= frames; i++)
            {
                // With frames 4 the Moved points lie 0.25, 0.5, 0.75 and 1 of the way, so the last
                // one is already at the end point.
                Player.Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
                Player.Step();
            }
            Player.Touch(to, TouchPhase.Ended);
            Player.Step();
        }

        public static void Key(KeyCode key)
        {
            Player.Key(key);
            Player.Step();
        }

        /// <summary>Presses the top active interactable Button of that name, then runs a frame.</summary>
        public static void Click(string name)
        {
            // The top button is skipped only when it is not interactable; a covered button of the
            // same name can then be pressed.
            Button button = Widgets<Button>(name).FirstOrDefault(b => b.IsInteractable());
            if (button == null)
            {
                throw new InvalidOperationException("no active interactable button " + name);
            }
            button.Press();
            Player.Step();
        }

        public static void Toggle(string name, bool on)
        {
            // Setting isOn through the property raises onValueChanged, as a user change would.
            Widget<Toggle>(name).isOn = on;
            Player.Step();
        }

        public static void Slide(string name, float value)
        {
            Widget<Slider>(name).value = value;
            Player.Step();
        }

        /// <summary>The shown frames, top first, each with its active texts and buttons.</summary>
        public static string Screen()
        {
            StringBuilder s = new StringBuilder();
            foreach (Frame frame in Top(UnityEngine.Object.FindObjectsOfType<Frame>()))
            {
                s.AppendLine("frame " + frame.name + " (" + frame.GetType().Name + ")");
                // Goes depth first through the frame's active children, so texts and buttons
                // appear in hierarchy order.
                foreach (Component c in frame.GetComponentsInChildren<Component>())
                {
                    if (c is Text text && text.enabled)
                    {
                        s.AppendLine("  text " + c.name + ": " + text.text);
                    }
                    else if (c is Button button && button.enabled)
                    {
                        s.AppendLine("  button " + c.name);
                    }
                }
            }
            // An empty builder means no active Frame was found.
            return s.Length == 0 ? "(no frames shown)" + Environment.NewLine : s.ToString();
        }

        static T Widget<T>(string name) where T : Behaviour
        {
            return Widgets<T>(name).FirstOrDefault() ?? throw new InvalidOperationException("no active " + typeof(T).Name + " " + name);
        }

        static IEnumerable<T> Widgets<T>(string name) where T : Behaviour
        {
            return Top(UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name && c.enabled));
        }

        /// <summary>Later roots and later siblings draw on top, as in a Unity canvas.</summary>
        static IEnumerable<T> Top<T>(IEnumerable<T> list) where T : Component
        {
            // Descending order puts the top-drawn object first, so FirstOrDefault picks it.
            return list.OrderByDescending(c => Order(c.transform), Comparer<List<int>>.Create(Compare));
        }

        static List<int> Order(Transform t)
        {
            List<int> path = new List<int>();
            for (; t.parent != null; t = t.parent)
            {
                path.Insert(0, t.GetSiblingIndex());
            }
            // The root's instance ID heads the path, then sibling indices from the root down; a
            // button at sibling 2 under the root's child 1 gives [rootID, 1, 2].
            path.Insert(0, t.gameObject.GetInstanceID());
            return path;
        }

        static int Compare(List<int> x, List<int> y)
        {
            for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
            {
                if (x[i] != y[i])
                {
                    // The first differing entry decides: a different root, or a later sibling at
                    // the first branch point.
                    return x[i].CompareTo(y[i]);
                }
            }
            // When one path is a prefix of the other, the longer one (the descendant) ranks
            // higher, so a child comes before its parent.
            return x.Count.CompareTo(y.Count);
        }
    }
}
