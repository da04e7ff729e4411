// Stands in for Application, Time, Debug, Screen, Physics, Input, PlayerPrefs and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static void LoadLevel(string name) => Player.LoadScene(name);
        public static void Quit() => Player.Quit();
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time => (float)Player.time;
        public static float deltaTime => Player.delta;
        public static float unscaledTime => (float)Player.unscaledTime;
        public static float unscaledDeltaTime => Player.unscaledDelta;
        public static float realtimeSinceStartup => (float)Player.unscaledTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed here, unlike Unity, which reports the device's screen.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 160;
    }

    public static class Physics
    {
        /// <summary>
        /// Always reports no hit, unlike Unity, which tests the ray against colliders.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public enum KeyCode { None = 0, Escape = 27, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, A = 97, J = 106 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        internal static int nextMouse, mouse, mouseUp;
        internal static Touch[] nextTouches = new Touch[0], touches = new Touch[0];
        internal static void Next() { keys = nextKeys; nextKeys = new HashSet<KeyCode>(); mouseUp = mouse; mouse = nextMouse; nextMouse = 0; touches = nextTouches; nextTouches = new Touch[0]; }
        internal static void Clear() { nextKeys.Clear(); keys.Clear(); nextMouse = mouse = mouseUp = 0; nextTouches = touches = new Touch[0]; }

        /// <summary>
        /// Keys and buttons last only the one frame after Next moves them in, so GetKey and
        /// GetMouseButton act like their Down forms here, unlike Unity, where they stay true while
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool anyKeyDown => keys.Count > 0 || mouse != 0;
        public static bool GetMouseButton(int button) => (mouse & 1 << button) != 0;
        public static bool GetMouseButtonDown(int button) => (mouse & 1 << button) != 0;
        public static bool GetMouseButtonUp(int button) => (mouseUp & 1 << button) != 0;
        /// <summary>
        /// Always zero here, unlike Unity, which tracks the pointer.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_PREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(AppContext.BaseDirectory, "prefs.json") : p;
            }
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
        }

        static PlayerPrefs() => Load();

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
