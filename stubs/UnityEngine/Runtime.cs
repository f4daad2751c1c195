// Stand-in for Unity (UnityEngine): written for this project; not Unity's code.
// Time, Input (pointer as mouse button 0 and one touch, keys), Screen, Application, Debug, GUI, PlayerPrefs,
// Resources and the attributes the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Frame time from the stand-in loop (a fixed step, also inside FixedUpdate).</summary>
    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => Engine.time;
        /// <summary>
        /// This follows the stepped loop time, so it stands still between steps, while in Unity it
        /// is real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => Engine.time;
        public static int frameCount => Engine.frameCount;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>One touch.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Keys (Unity's numbering for the ones listed).</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324
    }

    /// <summary>The pointer fed by the host: mouse button 0 and a single touch that follows it.</summary>
    public static class Input
    {
        internal static Vector2 pos;
        internal static bool held, down, up, moved;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => pos;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        /// <summary>1 while the pointer is held and in the frame it is released.</summary>
        public static int touchCount => held || up ? 1 : 0;
        /// <summary>
        /// index is ignored, so any index gives the one pointer touch, where Unity throws for an
        /// index at or past touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch
        {
            fingerId = 0, position = pos,
            phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary
        };
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        internal static void Down(Vector2 p) { pos = p; held = true; down = true; }
        internal static void Move(Vector2 p) { pos = p; if (held) moved = true; }
        internal static void Up() { if (!held) return; held = false; up = true; }
        internal static void EndFrame()
        {
            down = up = moved = false;
        }
        internal static void Clear() { EndFrame(); held = false; pos = Vector2.zero; keys.Clear(); }
    }

    public struct Resolution { public int width, height; }
    public static class SleepTimeout { public const int SystemSetting = -2; }

    /// <summary>Screen size, set by the host through Engine.SetScreen.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// The full-screen flag is ignored, and width and height change at once, with no display
        /// change.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    /// <summary>Paths and player settings.</summary>
    public static class Application
    {
        static string streaming, persistent;
        /// <summary>Default: StreamingAssets beside the running program.</summary>
        public static string streamingAssetsPath { get => streaming ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); set => streaming = value; }
        /// <summary>Default: the current folder.</summary>
        public static string persistentDataPath { get => persistent ?? Directory.GetCurrentDirectory(); set => persistent = value; }
        public static int targetFrameRate { get; set; } = -1;
    }

    /// <summary>Logging: one line to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context object is dropped; only the message is printed.
        /// </summary>
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Engine.Report(e);
    }

    /// <summary>Immediate-mode GUI: records the labels drawn (Engine.GuiLabels); buttons never report a click.</summary>
    public static class GUI
    {
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool Button(Rect position, string text) { Engine.GuiLabels.Add(text); return false; }
    }

    /// <summary>Saved keys in playerprefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Data
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Data data;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Data D
        {
            get
            {
                string p = FilePath;
                if (data == null || loadedFrom != p)
                {
                    loadedFrom = p;
                    data = File.Exists(p) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(p)) ?? new Data() : new Data();
                }
                return data;
            }
        }
        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(D, new JsonSerializerOptions { WriteIndented = true }));
        }
        static void Drop(string key) { D.ints.Remove(key); D.floats.Remove(key); D.strings.Remove(key); }
        /// <summary>Forgets the cached keys (Engine.Reset); they are read again at the next use.</summary>
        internal static void Forget() { data = null; loadedFrom = null; }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => D.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => D.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.strings.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// Every Set, DeleteKey and DeleteAll rewrites the file at once, and there is no Save
        /// method; Unity keeps changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Drop(key); D.ints[key] = value; Write(); }
        public static void SetFloat(string key, float value) { Drop(key); D.floats[key] = value; Write(); }
        public static void SetString(string key, string value) { Drop(key); D.strings[key] = value ?? ""; Write(); }
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key) || D.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Drop(key); Write(); }
        public static void DeleteAll() { D.ints.Clear(); D.floats.Clear(); D.strings.Clear(); Write(); }
    }

    /// <summary>Resource unloading (nothing to do here).</summary>
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } }
}
