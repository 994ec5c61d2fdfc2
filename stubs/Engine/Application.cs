// Stand-in for the Unity engine's Application, Screen, Debug, Input, Handheld and platform services.
// Paths and the device's position come from settings (environment variables or Settings below).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>The stand-in's settings: what a device or the editor would provide.</summary>
    public static class StandInSettings
    {
        public static string dataPath = findAssets();
        public static string persistentDataPath = pathSetting("GAME_PERSISTENT_DATA_PATH", "persistent");
        public static string temporaryCachePath = pathSetting("GAME_TEMPORARY_CACHE_PATH", "cache");
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The position the location service reports ("latitude,longitude"), or empty for none.</summary>
        public static string location = Environment.GetEnvironmentVariable("GAME_LOCATION") ?? "35.6812,139.7671";

        static string findAssets()
        {
            string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (!string.IsNullOrEmpty(env)) return env;
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj")))
                    return Path.Combine(d.FullName, "Assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        static string pathSetting(string name, string leaf)
        {
            string env = Environment.GetEnvironmentVariable(name);
            if (!string.IsNullOrEmpty(env)) return env;
            string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(home)) home = Path.GetTempPath();
            return Path.Combine(home, "game-stand-in", leaf);
        }
    }

    public static class Application
    {
        public static string dataPath { get { return StandInSettings.dataPath; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(StandInSettings.persistentDataPath); return StandInSettings.persistentDataPath; } }
        public static string temporaryCachePath { get { Directory.CreateDirectory(StandInSettings.temporaryCachePath); return StandInSettings.temporaryCachePath; } }
        public static RuntimePlatform platform { get { return StandInSettings.platform; } }
        public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
        /// <summary>
        /// Fixed at true here; Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return StandInSettings.reachability; } }
        public static int targetFrameRate = -1;

        /// <summary>
        /// Only logs the URL here, where Unity opens it in the browser or a matching app.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }

        /// <summary>Writes a blank PNG where the engine would write the screenshot.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            // Writes a fixed image at once here, where Unity saves the rendered screen.
            File.WriteAllBytes(path, Texture2D.blankPng);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size here; Unity reports the actual screen or window size.
        /// </summary>
        public static int width { get { return 640; } }
        public static int height { get { return 1136; } }
    }

    public static class Debug
    {
        /// <summary>Every line the game logs, for whoever started it.</summary>
        public static readonly List<string> lines = new List<string>();
        /// <summary>
        /// Fixed at true here; Unity gives true only in development builds and the editor.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void write(string line)
        {
            lock (lines) lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) { write(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { write("[Warning] " + (message == null ? "Null" : message.ToString())); }
        public static void LogError(object message) { write("[Error] " + (message == null ? "Null" : message.ToString())); }
    }

    public enum KeyCode { None = 0, Return = 13, Space = 32, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    /// <summary>A device stand-in: it reports the position of StandInSettings.location once started.</summary>
    public class LocationService
    {
        LocationServiceStatus _status = LocationServiceStatus.Stopped;
        public bool isEnabledByUser { get { return !string.IsNullOrEmpty(StandInSettings.location); } }
        public LocationServiceStatus status { get { return _status; } }
        public void Start()
        {
            // Goes straight to Running, or Failed when no location is set, where Unity passes
            // through Initializing first.
            _status = LocationServiceStatus.Running;
            if (!isEnabledByUser) _status = LocationServiceStatus.Failed;
        }
        public void Stop() { _status = LocationServiceStatus.Stopped; }
        public LocationInfo lastData
        {
            get
            {
                LocationInfo info = new LocationInfo();
                if (_status != LocationServiceStatus.Running) return info;
                string[] parts = StandInSettings.location.Split(',');
                info.latitude = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                info.longitude = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                return info;
            }
        }
    }

    /// <summary>No touches or keys unless the host sets them; what is set lasts one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly List<Touch> frameTouches = new List<Touch>();
        static readonly LocationService _location = new LocationService();

        public static LocationService location { get { return _location; } }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static int touchCount { get { return frameTouches.Count; } }
        public static Touch GetTouch(int index) { return frameTouches[index]; }

        /// <summary>A key release seen for the next frame.</summary>
        public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }
        /// <summary>A touch seen for the next frame.</summary>
        public static void AddTouch(Touch touch) { frameTouches.Add(touch); }

        /// <summary>
        /// Unity's Input has no SetKeyUp or AddTouch; input they add here is dropped when this
        /// runs.
        /// </summary>
        internal static void endFrame() { keysUp.Clear(); frameTouches.Clear(); }
        internal static void reset() { endFrame(); _location.Stop(); }
    }

    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class Handheld
    {
        public static bool activityIndicator { get; private set; }
        /// <summary>
        /// Ignores the style here, and the start and stop calls only flip a flag, where Unity shows
        /// or hides a system spinner.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { activityIndicator = true; }
        public static void StopActivityIndicator() { activityIndicator = false; }
    }
}
