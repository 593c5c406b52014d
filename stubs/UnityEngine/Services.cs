// Stand-in for the Unity engine (not rebuilt): Random, Input, GUI, Screen, PlayerPrefs, Debug, Gizmos, attributes, enums
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Starts from seed 0, so runs repeat unless seed is set; Unity picks a varying seed at
        /// startup.
        /// </summary>
        static System.Random rng = new System.Random(0);
        static int lastSeed;
        public static int seed { get { return lastSeed; } set { lastSeed = value; rng = new System.Random(value); } }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-4f) return v.normalized;
                }
            }
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        public static Vector3 acceleration { get; set; }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int i) { return current[i]; }
        /// <summary>
        /// Not part of Unity: the given touches persist across frames until replaced, instead of
        /// being read from the device each frame.
        /// </summary>
        public static void SetTouches(params Touch[] t) { current = t == null ? new Touch[0] : (Touch[])t.Clone(); }
    }

    public static class GUI
    {
        static readonly List<string> clicks = new List<string>();
        public static void Click(string text) { clicks.Add(text); }
        /// <summary>
        /// Ignores position and draws nothing; it returns true for any text queued by Click until
        /// EndFrame clears it, whereas Unity returns true when the drawn button is clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return clicks.Contains(text); }
        internal static void EndFrame() { clicks.Clear(); }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Not part of Unity: values live in a tab-separated text file at this path, and with path
        /// null they stay in memory and Save writes nothing.
        /// </summary>
        public static string path;
        static string loadedPath;
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static Dictionary<string, object> Data
        {
            get
            {
                if (path != loadedPath)
                {
                    loadedPath = path;
                    values = new Dictionary<string, object>();
                    if (path != null && File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3) continue;
                            string key = Unescape(p[1]), v = Unescape(p[2]);
                            if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                            else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                            else values[key] = v;
                        }
                }
                return values;
            }
        }

        static T Get<T>(string key, T def)
        {
            object o;
            return Data.TryGetValue(key, out o) && o is T ? (T)o : def;
        }

        public static int GetInt(string key, int def = 0) { return Get(key, def); }
        public static float GetFloat(string key, float def = 0f) { return Get(key, def); }
        public static void SetInt(string key, int v) { Data[key] = v; }
        public static void SetFloat(string key, float v) { Data[key] = v; }

        public static void Save()
        {
            var d = Data;
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var kv in d)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color)) { }
    }

    public static class Gizmos
    {
        public class Shape
        {
            public string kind;
            public Vector3 center, size;
            public Color color;
            public string name;
        }

        public static Color color = Color.white;
        public static List<Shape> drawn = new List<Shape>();
        public static void Clear() { drawn.Clear(); }
        static void Add(string kind, Vector3 center, Vector3 size, string name = null)
        {
            drawn.Add(new Shape { kind = kind, center = center, size = size, color = color, name = name });
        }
        public static void DrawCube(Vector3 center, Vector3 size) { Add("Cube", center, size); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Add("WireCube", center, size); }
        public static void DrawSphere(Vector3 center, float radius) { Add("Sphere", center, Vector3.one * (2f * radius)); }
        /// <summary>
        /// Unity draws the line; here it is only recorded, with from as center and to as size.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { Add("Line", from, to); }
        public static void DrawIcon(Vector3 center, string name) { Add("Icon", center, Vector3.zero, name); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public enum SystemLanguage { English }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Cube }
}
