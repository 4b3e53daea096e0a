// Stand-in for the Unity engine's core services (time, input, screen, application, logging,
// PlayerPrefs, JsonUtility, colours) and its attributes, which can't be had outside the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) : this(type) { m_Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) : this(type, type2) { m_Type2 = type3; }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = fixedTime = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        /// <summary>True during the frame the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        public static int touchCount { get; internal set; }
        internal static Touch s_Touch;
        public static Touch GetTouch(int index) { return s_Touch; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4,
        AutoRotation = 5, Landscape = 3
    }

    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    public static class Application
    {
        static string s_DataPath = Path.Combine(Path.GetTempPath(), "stickmen-data");

        /// <summary>The host sets it; PlayerPrefs and downloads live there.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_DataPath);
                return s_DataPath;
            }
            set
            {
                s_DataPath = value;
                PlayerPrefs.s_Values = null;
            }
        }

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Handheld
    {
        /// <summary>No device player here: the request is logged.</summary>
        public static bool PlayFullScreenMovie(string path) { Debug.Log("Handheld.PlayFullScreenMovie: " + path); return true; }
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            var line = level + message;
            EngineHost.log.Add(line);
            Console.WriteLine(line);
        }

        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }

    public static class GL
    {
        /// <summary>No renderer here, so there is no cached state to forget.</summary>
        public static void InvalidateState() { }
    }

    /// <summary>Kept as JSON in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, JsonElement> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return s_Values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Public fields by exact name; missing fields keep their defaults.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            try
            {
                return JsonSerializer.Deserialize<T>(json, s_Options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color> s_Names = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", new Color(1, 0, 0) }, { "cyan", new Color(0, 1, 1) }, { "blue", new Color(0, 0, 1) },
            { "darkblue", new Color(0, 0, 0.627f) }, { "lightblue", new Color(0.678f, 0.847f, 0.902f) },
            { "purple", new Color(0.502f, 0, 0.502f) }, { "yellow", new Color(1, 1, 0) }, { "lime", new Color(0, 1, 0) },
            { "fuchsia", new Color(1, 0, 1) }, { "magenta", new Color(1, 0, 1) }, { "white", new Color(1, 1, 1) },
            { "silver", new Color(0.753f, 0.753f, 0.753f) }, { "grey", new Color(0.502f, 0.502f, 0.502f) },
            { "gray", new Color(0.502f, 0.502f, 0.502f) }, { "black", new Color(0, 0, 0) },
            { "orange", new Color(1, 0.647f, 0) }, { "brown", new Color(0.647f, 0.165f, 0.165f) },
            { "maroon", new Color(0.502f, 0, 0) }, { "green", new Color(0, 0.502f, 0) },
            { "olive", new Color(0.502f, 0.502f, 0) }, { "navy", new Color(0, 0, 0.502f) },
            { "teal", new Color(0, 0.502f, 0.502f) }, { "aqua", new Color(0, 1, 1) },
        };

        /// <summary>#RGB, #RGBA, #RRGGBB, #RRGGBBAA and colour names.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString))
                return false;
            if (htmlString[0] != '#')
                return s_Names.TryGetValue(htmlString, out color);
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
                hex = string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint v))
                return false;
            if (hex.Length == 6)
                v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
