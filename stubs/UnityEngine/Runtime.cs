// Stand-in for UnityEngine's Time, Input, Cursor, Application, PlayerPrefs, Debug and Resources
// (engine stand-in; no Unity here). Time moves only when the host steps a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep { get; internal set; }
        internal static float fixedAccumulator;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // Here realtimeSinceStartup grows only by the stepped dt, so it stands still between
            // host steps, unlike Unity, where it follows the real clock.
            realtimeSinceStartup += dt;
            fixedAccumulator += deltaTime;
            frameCount++;
        }

        internal static void ResetState()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = realtimeSinceStartup = fixedAccumulator = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, float> FrameAxes = new Dictionary<string, float>();

        private static readonly Dictionary<string, KeyCode[]> Buttons = new Dictionary<string, KeyCode[]>
        {
            { "Cancel", new[] { KeyCode.Escape } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space } },
            { "Jump", new[] { KeyCode.Space } },
            { "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } },
            { "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
            { "Fire3", new[] { KeyCode.Mouse2, KeyCode.LeftShift } },
        };

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static bool GetButtonDown(string name) => ButtonKeys(name).Any(Down.Contains);

        private static KeyCode[] ButtonKeys(string name)
        {
            if (Buttons.TryGetValue(name, out KeyCode[] keys)) return keys;
            throw new ArgumentException($"Input Button {name} is not setup.");
        }

        /// <summary>Host-set axis values; else Horizontal/Vertical from WASD and the arrows.</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            if (FrameAxes.TryGetValue(axisName, out float delta)) return delta;
            if (Axes.TryGetValue(axisName, out float value)) return value;
            switch (axisName)
            {
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                // Mouse axes give 0 here unless the host has set a value, while Unity reports the
                // mouse movement of the frame.
                case "Mouse X":
                case "Mouse Y":
                case "Mouse ScrollWheel":
                    return 0f;
            }
            throw new ArgumentException($"Input Axis {axisName} is not setup.");
        }

        private static float KeyAxis(KeyCode a, KeyCode b) => Held.Contains(a) || Held.Contains(b) ? 1f : 0f;

        internal static void EndFrame()
        {
            Down.Clear();
            FrameAxes.Clear();
        }

        internal static void ResetState()
        {
            Held.Clear();
            EndFrame();
            Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static partial class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;

        internal static void ResetState()
        {
            lockState = CursorLockMode.None;
            visible = true;
        }
    }

    public static partial class Application
    {
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// isEditor is always false and isPlaying always true in this stub; in Unity both depend on
        /// where the code runs.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version { get; internal set; } = "1.0";
        internal static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>Ends the host's loop; nothing else quits.</summary>
        public static void Quit() => Quit(0);

        /// <summary>
        /// The exit code is ignored and the process keeps running until the host's loop sees the
        /// flag, unlike Unity's player, which exits.
        /// </summary>
        public static void Quit(int exitCode)
        {
            World.Current.QuitRequested = true;
            Debug.Log("[Application] Quit requested");
        }

        /// <summary>Reported, never opened.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log($"[Application] OpenURL {url}");
        }
    }

    public static partial class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this process's memory and Save does nothing, while Unity keeps
        /// PlayerPrefs on disk between runs.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
        public static void Save() { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        /// <summary>Every line logged since the last reset, for the host to show.</summary>
        internal static readonly List<(LogType type, string message)> Lines = new List<(LogType, string)>();
        internal static bool Echo = true;

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Lines.Add((type, text));
            if (!Echo) return;
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored in this stub, while Unity links the console entry to it.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        /// <summary>
        /// The DrawRay and DrawLine overloads draw nothing here; Unity shows these lines in the
        /// editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A ScriptableObject filled from Resources/&lt;path&gt;.json beside the program; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out Object cached) && cached is T hit) return hit;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // A type that is not a ScriptableObject gives null in this stub, while Unity's
            // Resources.Load also returns prefabs, textures and other assets.
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
            var asset = (T)(Object)ScriptableObject.CreateInstance(typeof(T));
            asset.name = Path.GetFileName(path);
            JsonFields.Fill(asset, File.ReadAllText(file));
            loaded[path] = asset;
            return asset;
        }

        internal static void ResetState() => loaded.Clear();
    }
}
