// The start program: plays the engine player's part. It registers the scene builders of src/Scenes, boots
// the first scene and runs the command language of README.md from standard input until `quit` or the end
// of input.
using System;
using System.Globalization;
using Scenes;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Player.Reset();
        SceneBuilders.Register();
        Player.Boot(SceneBuilders.FirstScene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
            {
                continue;
            }
            if (a[0] == "quit")
            {
                break;
            }
            try
            {
                Run(a);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + line + ": " + e.Message);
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
                Driver.Tap(new Vector2(F(a[1]), F(a[2])));
                break;
            case "drag":
                Driver.Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), int.Parse(a[5]));
                break;
            case "key":
                Driver.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
                break;
            case "click":
                Driver.Click(a[1]);
                break;
            case "toggle":
                Driver.Toggle(a[1], a[2] == "on");
                break;
            case "slide":
                Driver.Slide(a[1], F(a[2]));
                break;
            case "screen":
                Console.Write(Driver.Screen());
                break;
            default:
                Console.WriteLine("error: unknown command " + a[0]);
                break;
        }
    }
}
