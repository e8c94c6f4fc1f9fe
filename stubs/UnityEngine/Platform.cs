// Stand-in for UnityEngine (engine core): Time, Screen, Input (injected by Player), Debug (to stdout),
// Application, PlayerPrefs (a JSON file in persistentDataPath), Handheld and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD, realtimeD, fixedD;
        internal static float dt;
        internal static bool inFixed;

        public static float deltaTime => inFixed ? fixedDeltaTime : dt * timeScale;
        public static float unscaledDeltaTime => dt;
        /// <summary>
        /// Unlike Unity, which smooths the frame time over several frames, this stub returns
        /// deltaTime unchanged.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)(inFixed ? fixedD : timeD);
        public static float unscaledTime => (float)unscaledD;
        public static float realtimeSinceStartup => (float)realtimeD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadTime);
        public static float fixedTime => (float)fixedD;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        internal static double levelLoadTime;

        internal static void Reset()
        {
            timeD = unscaledD = realtimeD = fixedD = levelLoadTime = 0;
            dt = 0;
            inFixed = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The dpi is a fixed value here, while Unity reports the real screen's density.
        /// </summary>
        public static float dpi => 326f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

        /// <summary>
        /// The fullscreen argument is ignored and fullScreen keeps its value, while Unity applies
        /// the requested mode along with the size.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() => SetResolution(1080, 1920, true);
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    /// <summary>Input for the current frame, injected through Player.Touch and Player.Key. Finger 0 also drives mouse button 0.</summary>
    public static class Input
    {
        internal static readonly List<Touch> pending = new List<Touch>();
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        static readonly Dictionary<int, Vector2> lastPos = new Dictionary<int, Vector2>();
        static Touch[] current = new Touch[0];
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseDown, mouseHeld, mouseUp;

        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// The accelerometer always reads (0, 0, -1) here, while Unity returns the device's live
        /// reading.
        /// </summary>
        public static Vector3 acceleration => new Vector3(0, 0, -1);
        public static bool anyKey => down.Count > 0 || mouseHeld;
        public static bool anyKeyDown => down.Count > 0 || mouseDown;

        /// <summary>
        /// A key sent through Player.Key is held for one frame only, so GetKey gives the same as
        /// GetKeyDown. Unity keeps GetKey true on every frame that the key stays down.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key) || key == KeyCode.Mouse0 && mouseHeld;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key) || key == KeyCode.Mouse0 && mouseDown;
        public static bool GetKeyUp(KeyCode key) => up.Contains(key) || key == KeyCode.Mouse0 && mouseUp;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        internal static void BeginFrame()
        {
            up = down;
            down = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
            var list = new List<Touch>();
            mouseDown = mouseUp = false;
            foreach (Touch t in pending)
            {
                Touch n = t;
                n.deltaPosition = t.phase == TouchPhase.Began || !lastPos.TryGetValue(t.fingerId, out var last) ? Vector2.zero : t.position - last;
                n.deltaTime = Time.unscaledDeltaTime;
                // Every touch reports a tap count of 1, whereas Unity counts quick successive taps
                // on the same spot.
                n.tapCount = 1;
                n.rawPosition = t.position;
                lastPos[t.fingerId] = t.position;
                list.Add(n);
                if (t.fingerId == 0)
                {
                    mousePosition = t.position;
                    mouseDown = t.phase == TouchPhase.Began;
                    mouseUp = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                    mouseHeld = !mouseUp;
                }
            }
            if (!list.Any(t => t.fingerId == 0) && mouseHeld)
            {
                mouseHeld = false;
                mouseUp = true;
            }
            pending.Clear();
            current = list.ToArray();
        }

        internal static void Reset()
        {
            pending.Clear();
            pendingKeys.Clear();
            lastPos.Clear();
            current = new Touch[0];
            down.Clear();
            up.Clear();
            mouseDown = mouseHeld = mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : "ERROR: ";
            Console.WriteLine(prefix + message);
            Application.Raise(message, type);
        }

        static string Text(object message) => message?.ToString() ?? "Null";

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());

        public static void Assert(bool condition) => Assert(condition, "Assertion failed");

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, Text(message));
        }

        /// <summary>
        /// All four Draw methods have empty bodies in this stub, while Unity draws the line in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        tvOS = 31
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The stack trace passed to listeners is always an empty string, whereas Unity supplies
        /// the trace of the logged call.
        /// </summary>
        internal static void Raise(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        /// <summary>GAME_DATA_PATH if set, else ".persistent" in the working directory; created on use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                p = string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), ".persistent") : Path.GetFullPath(p);
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath => persistentDataPath;
        /// <summary>
        /// These values are fixed. The stub always reports an Android mobile player, English, and a
        /// local-network connection, whatever machine runs it, while Unity reports the real device
        /// and build.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version => "1.0";
        public static string unityVersion => "2017.4";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Both calls only write a log line. Unity opens the URL in the browser and quits the
        /// player.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Debug.Log("Application.Quit");
    }

    /// <summary>Keys and values kept in PlayerPrefs.json in persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string file;

        static Dictionary<string, object> Data
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data == null || f != file)
                {
                    file = f;
                    data = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
                }
                return data;
            }
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out object v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Data, Formatting.Indented));

        internal static void Reset() => data = null;
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static class Handheld
    {
        /// <summary>Only logs the movie; nothing is played.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
            => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);

        /// <summary>
        /// Vibrate only logs here, while Unity vibrates the device.
        /// </summary>
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The identifier, names, and memory size are fixed values, unlike Unity's values, which
        /// come from the real device.
        /// </summary>
        public static string deviceUniqueIdentifier => "headless-device-0001";
        public static string deviceModel => "Headless";
        public static string deviceName => "Headless";
        public static string operatingSystem => "Headless";
        public static int systemMemorySize => 4096;
        public static bool supports3DTextures => true;
    }
}
