// Stand-in for the rest of the Unity API the scripts use: logging, saved preferences, input, screen,
// immediate-mode GUI, gizmos, colliders, the camera and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes to standard output, where Unity sends the message to its Console window and
            // player log.
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("EXCEPTION: " + exception);
        }
    }

    /// <summary>Ints, floats and strings kept in memory and written by Save() to a plain text file named by PLAYERPREFS_FILE.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return _values;
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    if (parts[1] == "int") _values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                    else if (parts[1] == "float") _values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
                    else _values[parts[0]] = Uri.UnescapeDataString(parts[2]);
                }
                return _values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

        public static void DeleteAll()
        {
            _values = new Dictionary<string, object>();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                if (pair.Value is int i) lines.Add(pair.Key + "\tint\t" + i.ToString(CultureInfo.InvariantCulture));
                else if (pair.Value is float f) lines.Add(pair.Key + "\tfloat\t" + f.ToString("R", CultureInfo.InvariantCulture));
                else lines.Add(pair.Key + "\tstring\t" + Uri.EscapeDataString((string)pair.Value));
            }
            File.WriteAllLines(FilePath, lines);
        }

        /// <summary>Every key and value, for the host's listing.</summary>
        public static IEnumerable<KeyValuePair<string, object>> All()
        {
            return Values;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        private static HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();

        /// <summary>The host presses a key; GetKeyDown is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            _pressed.Add(key);
        }

        internal static void BeginFrame()
        {
            _down = _pressed;
            _pressed = new HashSet<KeyCode>();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable fields at 768 by 1024; in Unity these are read-only properties giving
        /// the real screen size.
        /// </summary>
        public static int width = 768;
        public static int height = 1024;
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn this frame, for the host to print.</summary>
        public static readonly List<KeyValuePair<string, GUIStyle>> Labels = new List<KeyValuePair<string, GUIStyle>>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Labels.Add(new KeyValuePair<string, GUIStyle>(text, style));
        }
    }

    /// <summary>Draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>Follows size and position.</summary>
        public Bounds bounds
        {
            // Built from the position and size alone, so rotation is ignored; Unity's bounds are
            // the world-space box around the rotated collider.
            get { return new Bounds(transform.position, size); }
        }
    }

    public class Camera : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// Stores neither bound, unlike Unity's RangeAttribute, which keeps min and max in fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }
}
