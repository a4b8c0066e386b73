// Stand-in for UnityEngine.Debug, Application, Screen, SystemInfo, LayerMask and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Debug
    {
        static void Write(LogType type, object message, string stack)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine($"[{type}] {text}");
            Application.Raise(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, Environment.StackTrace);
        /// <summary>
        /// The message adds the first stack frame, whereas Unity's message holds only the exception
        /// type and message.
        /// </summary>
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim(), e.StackTrace ?? "");
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Raised by Quit; the Player stops.</summary>
        public static event Action quitting;
        internal static void Raise(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);
        /// <summary>
        /// The platform is read from UNITY_PLATFORM, or is WindowsPlayer if that is unset or does
        /// not parse, whereas Unity reports the running platform.
        /// </summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "unity-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        /// <summary>
        /// Only prints, unlike Unity, which opens the address in a browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() { Console.WriteLine("Application.Quit"); quitting?.Invoke(); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed, whereas Unity reports the current resolution.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>Layers the project names get a free slot the first time they are named.</summary>
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = names.IndexOf(name);
            // Unity returns -1 for a name that is not a defined layer, whereas here the name takes
            // the next index while fewer than 32 exist.
            if (i < 0 && names.Count < 32) { names.Add(name); i = names.Count - 1; }
            return i;
        }
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
