// Part of the stand-in for the Unity engine: Application, Screen, SystemInfo, Handheld, TouchScreenKeyboard, Debug, Random.
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Logged(string m, string st, LogType t) => logMessageReceived?.Invoke(m, st, t);

        internal static bool quit;
        internal static string lastURL;

        /// <summary>
        /// This is always false here, where Unity gives true inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        // The folder for saved data: $CUBIQ_DATA, else ~/.cubiq.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("CUBIQ_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cubiq");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void Quit()
        {
            if (quit) return;
            quit = true;
            Engine.SendAll("OnApplicationQuit");
            // the player closes: every object is disabled and destroyed
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
        }
        public static void OpenURL(string url)
        {
            // Nothing is opened: the address is only stored in lastURL and logged, while Unity
            // hands it to the system.
            lastURL = url;
            Debug.Log("Opening URL: " + url);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static bool fullScreen;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                // The id is a SHA-1 hex string of /etc/machine-id, or of the machine name where
                // that file is missing, not the platform's own device id that Unity returns.
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }
    }

    public static class Handheld
    {
        // A desktop player has nothing to vibrate.
        public static void Vibrate() { }
    }

    public enum TouchScreenKeyboardType { NamePhonePad }

    // On a desktop player no on-screen keyboard comes up: it keeps its text and is never done.
    public class TouchScreenKeyboard
    {
        public string text;
        public bool done;
        TouchScreenKeyboard(string t) { text = t ?? ""; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) => new TouchScreenKeyboard(text);
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
    }

    public static class Debug
    {
        static void Write(string prefix, object message, LogType type, string stack = "")
        {
            string m = message?.ToString() ?? "Null";
            Console.Out.WriteLine(prefix + m + (stack.Length > 0 ? "\n" + stack : ""));
            Application.Logged(m, stack, type);
        }
        public static void Log(object message) => Write("", message, LogType.Log);
        public static void LogWarning(object message) => Write("Warning: ", message, LogType.Warning);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("Error: ", message, LogType.Error);
        public static void LogException(Exception e)
        {
            var lines = Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
            Write("", e.GetType().Name + ": " + e.Message, LogType.Exception, string.Join("\n", lines, 0, Math.Min(3, lines.Length)).TrimEnd());
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        internal static void Seed(int seed) => rng = new System.Random(seed);
        internal static void Reseed() => rng = new System.Random();
        public static int Range(int min, int max) => max == min ? min : max > min ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        /// <summary>
        /// The maximum is never returned, because NextDouble is below 1; Unity's float Range
        /// includes its maximum.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }
}
