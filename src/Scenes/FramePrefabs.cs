using System;
using System.Linq;
using Lanretor.UI;
using RowanMcpaddles;

namespace Scenes
{
    /// <summary>
    /// The frame prefabs RMFrameManager shows: one placeholder view per concrete frame class, with the
    /// identifier the code and the tutorial data look for.
    /// </summary>
    public static class FramePrefabs
    {
        public static void AddTo(RMFrameManager manager)
        {
            foreach (Type type in typeof(FramePrefabs).Assembly.GetTypes().Where(t => typeof(Frame).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
            {
                Frame frame = (Frame)Views.Build(type, type.Name, Views.PrefabRoot);
                typeof(Frame).GetField("identifier", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(frame, Identifier(type));
                manager.framePrefabs.Add(frame);
            }
            SocialFramePrefabs.Complete(manager);
        }

        /// <summary>"mainmenu", "inapp", "PAUSEFRAME" ... as the code names them; else the lower-case class name without "Frame".</summary>
        static string Identifier(Type type)
        {
            switch (type.Name)
            {
                case "MainMenuFrame": return "mainmenu";
                case "PauseFrame": return "PAUSEFRAME";
                case "ScreenshotFrame": return "SCREENSHOTFRAME";
                default: return type.Name.Replace("Frame", "").ToLowerInvariant();
            }
        }
    }
}
