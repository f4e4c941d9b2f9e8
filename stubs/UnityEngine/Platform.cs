// The game engine's stand-in: time, input, the screen, the application, the log and PlayerPrefs.
// The start sets the screen and what the finger and keys do in each frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static float realtime;

        /// <summary>Scaled seconds since the start; it stops while timeScale is 0.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        public const float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            realtime = time = deltaTime = 0f;
            timeScale = 1f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Escape
    }

    public static class Input
    {
        private static Touch[] current = new Touch[0];
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Takes this frame's touches and keys from what the start queued.</summary>
        internal static void NextFrame()
        {
            current = Engine.touchFrames.Count > 0 ? Engine.touchFrames.Dequeue() : new Touch[0];
            down.Clear();
            down.UnionWith(Engine.keysDown);
            Engine.keysDown.Clear();
        }

        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        private static int w = 1920, h = 1080;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static int sleepTimeout;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
        }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }

        /// <summary>Loads the level at the end of the frame.</summary>
        public static void LoadLevel(int index) { World.pendingLevel = index; }

        public static void OpenURL(string url) { Engine.Print("OpenURL " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(message == null ? "Null" : message.ToString()); }
    }

    public static class Resources
    {
        /// <summary>Every object of the type that exists, in the scene or not; materials are all that is asked for.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Material m in Material.made) if (type.IsInstanceOfType(m)) found.Add(m);
            foreach (Component c in World.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    /// <summary>Saved settings, kept in a file so that progress outlives the program, as on a phone.</summary>
    public static class PlayerPrefs
    {
        /// <summary>The file; the start, or a test, points it where it wants.</summary>
        public static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".racer-playerprefs");

        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
                return values;
            }
        }

        /// <summary>Forgets what was read, so the next call reads the file again.</summary>
        internal static void Reload() { values = null; }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(path, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string s;
            return Values.TryGetValue(key, out s) && int.TryParse(s, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string s;
            return Values.TryGetValue(key, out s) && float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
    }
}
