// Stand-in for the Unity engine's static services (UnityEngine): Time (fixed frame time set by Engine),
// Debug (prints to stdout, warnings/errors/exceptions marked), Random (seeded, so runs repeat),
// Application (paths under the data folder; OpenURL and ExternalCall only logged), Screen, SystemInfo,
// Input (no device input on this machine) and Caching.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.FrameTime * Engine.s_TimeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float time => Engine.s_Time;
        public static float unscaledTime => Engine.s_UnscaledTime;
        public static float realtimeSinceStartup => Engine.s_UnscaledTime;
        public static int frameCount => Engine.s_FrameCount;
        public static float timeScale { get => Engine.s_TimeScale; set => Engine.s_TimeScale = Math.Max(0f, value); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }
        static readonly Logger s_Logger = new Logger();
        static readonly object s_Lock = new object();

        public static ILogger logger => s_Logger;
        /// <summary>
        /// This is fixed at true here, where Unity gives false in release player builds.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(string prefix, object message)
        {
            if (!s_Logger.logEnabled) return;
            lock (s_Lock) Console.Out.WriteLine(prefix + (message ?? "Null"));
        }

        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[WARNING] ", message);
        public static void LogError(object message) => Write("[ERROR] ", message);
        public static void LogException(Exception exception) => Write("[EXCEPTION] ", exception);
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random(0);
        internal static void InitState(int seed) => s_Random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Application
    {
        static string Dir(string sub)
        {
            var d = Path.Combine(Engine.DataPath, sub);
            Directory.CreateDirectory(d);
            return d;
        }
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL: " + url);
        public static void ExternalCall(string functionName, params object[] args) => Debug.Log("[Application] ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
    }

    // The window size: 750x1334 until SetResolution sets another, which the engine keeps in PlayerPrefs (as a
    // standalone player does) so a later start opens at it.
    public static class Screen
    {
        public static int width => PlayerPrefs.GetInt("Screenmanager Resolution Width", 750);
        public static int height => PlayerPrefs.GetInt("Screenmanager Resolution Height", 1334);
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Debug.Log("[Screen] SetResolution " + width + "x" + height + (fullscreen ? " full screen" : " window"));
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            PlayerPrefs.Save();
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed strings here, where Unity reports the real device.
        /// </summary>
        public static string operatingSystem => "Android OS 9 / API-28";
        public static string deviceModel => "StandIn Device";
        internal static string deviceUniqueIdentifier => "standin-device-0001";
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public static class Caching
    {
        public static bool ready => true;
        /// <summary>
        /// Nothing is removed from any cache; the call only logs and reports success.
        /// </summary>
        public static bool CleanCache() { Debug.Log("[Caching] CleanCache"); return true; }
    }
}
