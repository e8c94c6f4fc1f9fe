// The start program: plays the engine player's part. It registers the scene builders of src/Scenes, boots
// the first scene and runs the command language of README.md from standard input until `quit` or the end
// of input.
using System;
using System.Globalization;
using Scenes;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Order matters here: the Player is reset first, then the scene builders are registered, and
    /// only then is the first scene booted. After that, each line of standard input is one command.
    /// </summary>
    public static int Main()
    {
        Player.Reset();
        SceneBuilders.Register();
        Player.Boot(SceneBuilders.FirstScene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Words are split on spaces and tabs with empty entries dropped, so "tap  10 20" gives
            // three words. A blank line gives none and is skipped.
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // A failing command is reported with its whole line, and the loop goes on with the
            // next one. This covers a missing argument or an unparsable number.
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + line + ": " + e.Message);
            }
        }
        // 0 is returned both after quit and at the end of input.
        return 0;
    }

    /// <summary>
    /// With the invariant culture, the decimal point is '.' whatever the system locale is.
    /// </summary>
    static float ParseFloat(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] words)
    {
        // Arguments are read by position and extra words are ignored. A missing one throws and is
        // reported by Main.
        switch (words[0])
        {
            case "frames":
                Player.Frames(int.Parse(words[1]));
                break;
            case "wait":
                Player.Wait(ParseFloat(words[1]));
                break;
            case "tap":
                Driver.Tap(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])));
                break;
            case "drag":
                Driver.Drag(new Vector2(ParseFloat(words[1]), ParseFloat(words[2])), new Vector2(ParseFloat(words[3]), ParseFloat(words[4])), int.Parse(words[5]));
                break;
            case "key":
                // The name is matched ignoring case, so "space" and "Space" give the same KeyCode.
                // An unknown name throws.
                Driver.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "click":
                Driver.Click(words[1]);
                break;
            case "toggle":
                // Any word but exactly "on" turns the toggle off, "On" included.
                Driver.Toggle(words[1], words[2] == "on");
                break;
            case "slide":
                Driver.Slide(words[1], ParseFloat(words[2]));
                break;
            case "screen":
                // Write, not WriteLine, so the screen text is printed exactly as Driver returns
                // it.
                Console.Write(Driver.Screen());
                break;
            default:
                // An unknown command is reported here without throwing.
                Console.WriteLine("error: unknown command " + words[0]);
                break;
        }
    }
}
