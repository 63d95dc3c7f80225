// Stand-in for UnityEngine.Application, Screen, PlayerPrefs and Resources (Unity is not rebuilt here).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, OSXPlayer = 1, LinuxPlayer = 13, Android = 11, IPhonePlayer = 8, WindowsEditor = 7, OSXEditor = 0, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Fixed values: isPlaying is true even outside play mode, and platform is always
        /// LinuxPlayer, where Unity reports the real state and the real platform.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath => Dir("persistent");
        public static string temporaryCachePath => Dir("cache");
        /// <summary>The address relative URLs are resolved against; the player points it at the asset-bundle server.</summary>
        public static string absoluteURL { get; set; } = "";
        public static bool QuitRequested { get; private set; }
        public static event Action quitting;

        static string Dir(string kind)
        {
            var d = Path.Combine(Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? Path.Combine(Path.GetTempPath(), "program-player"), kind);
            Directory.CreateDirectory(d);
            return d;
        }
        /// <summary>
        /// Sets a flag, logs, and raises quitting, but does not end the process as Unity's player
        /// does; the overload below drops exitCode.
        /// </summary>
        public static void Quit() { QuitRequested = true; Engine.Log("log: Application.Quit"); quitting?.Invoke(); }
        public static void Quit(int exitCode) => Quit();
        internal static void ResetQuit() => QuitRequested = false;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 320f;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        /// <summary>
        /// Does nothing, so values live only in memory for the process, where Unity writes them to
        /// disk.
        /// </summary>
        public static void Save() { }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Where the project's files are: the src/ folder of the checkout.</summary>
    public static class Paths
    {
        static string source;
        public static string Source
        {
            get
            {
                if (source != null) return source;
                var env = Environment.GetEnvironmentVariable("PROGRAM_SRC");
                if (!string.IsNullOrEmpty(env)) return source = env;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Program.csproj"))) return source = Path.Combine(d.FullName, "src");
                return source = Path.Combine(Directory.GetCurrentDirectory(), "src");
            }
        }
    }
}
