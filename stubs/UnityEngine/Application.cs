// Stand-in for the Unity engine (not the real engine): Application, Time, Screen, Display, Debug, PlayerPrefs and their enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log* message, on the main thread.</summary>
        public static event LogCallback logMessageReceived;
        private static LogCallback s_registered;

        /// <summary>The older API: one handler, replaced on each call (null removes it).</summary>
        public static void RegisterLogCallback(LogCallback handler) => s_registered = handler;

        internal static bool HasLogListeners => logMessageReceived != null || s_registered != null;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback a = logMessageReceived, b = s_registered;
            a?.Invoke(condition, stackTrace, type);
            b?.Invoke(condition, stackTrace, type);
        }

        /// <summary>{working directory}/Assets, or EngineHost.DataPath when set; '/' separators.</summary>
        public static string dataPath => (EngineHost.DataPath ?? Path.Combine(Environment.CurrentDirectory, "Assets")).Replace('\\', '/');
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath != null ? Path.GetFullPath(EngineHost.StreamingAssetsPath).Replace('\\', '/') : dataPath + "/StreamingAssets";
        /// <summary>{working directory}/persistent, created on first use.</summary>
        public static string persistentDataPath => EnsureDir(Path.Combine(Environment.CurrentDirectory, "persistent"));
        /// <summary>{working directory}/temp, created on first use.</summary>
        public static string temporaryCachePath => EnsureDir(Path.Combine(Environment.CurrentDirectory, "temp"));

        private static string EnsureDir(string path)
        {
            try { Directory.CreateDirectory(path); } catch (Exception) { }
            return path.Replace('\\', '/');
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isWebPlayer => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string productName => "Player";
        public static string version => "1.0";
        public static string unityVersion => "5.6.7f1";
        public static string loadedLevelName => "Main";

        public static void Quit() => EngineHost.QuitRequested = true;
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void ExternalCall(string functionName, params object[] args) => Debug.Log("Application.ExternalCall: " + functionName);
        public static void ExternalEval(string script) =>
            Debug.Log("Application.ExternalEval: " + (script != null && script.Length > 200 ? script.Substring(0, 200) + "..." : script));

        internal static void ResetState()
        {
            runInBackground = false;
            targetFrameRate = -1;
            logMessageReceived = null;
            s_registered = null;
        }
    }

    public static partial class EngineHost
    {
        /// <summary>When set, Application.dataPath (and so Resources and streamingAssetsPath) point here instead of {cwd}/Assets.</summary>
        public static string DataPath;

        /// <summary>When set, Application.streamingAssetsPath points here instead of {dataPath}/StreamingAssets.</summary>
        public static string StreamingAssetsPath;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)EngineHost.RealSeconds;
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        private static float s_timeScale = 1f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(0f, value); }

        internal static void ResetClock()
        {
            time = 0f; deltaTime = 0f; unscaledTime = 0f; unscaledDeltaTime = 0f; frameCount = 0;
            s_timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static int s_width = 1920, s_height = 1080;
        public static int width => s_width;
        public static int height => s_height;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution => new Resolution { width = s_width, height = s_height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0) s_width = width;
            if (height > 0) s_height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            s_width = 1920; s_height = 1080; fullScreen = true; showCursor = true; lockCursor = false;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    /// <summary>The one monitor: its system size is 1920x1080, its rendering size the Screen size.</summary>
    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays => new[] { main };
        public int systemWidth => 1920;
        public int systemHeight => 1080;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
    }

    /// <summary>Each message is one line on standard output: "[Log] msg", "[Warning] msg", "[Error] msg", "[Exception] ...".</summary>
    public static class Debug
    {
        private static readonly object s_lock = new object();

        public static bool isDebugBuild => false;

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        private static void Write(LogType type, string text, string stackTrace)
        {
            string tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning"
                : type == LogType.Exception ? "Exception" : type == LogType.Assert ? "Assert" : "Error";
            lock (s_lock)
            {
                Console.Out.WriteLine("[" + tag + "] " + text);
                Console.Out.Flush();
            }
            if (Application.HasLogListeners)
            {
                string st = stackTrace ?? Environment.StackTrace;
                EngineHost.PostLogCallback(() => Application.RaiseLog(text, st, type));
            }
        }

        public static void Log(object message) => Write(LogType.Log, Text(message), null);
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message), null);
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message), null);
        public static void LogError(object message) => Write(LogType.Error, Text(message), null);
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message), null);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace,
                exception?.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), null); }

        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    /// <summary>Kept in memory and written to {persistentDataPath}/playerprefs.txt on every change (read lazily).</summary>
    public static class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;
        private static string s_file;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                s_file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                try
                {
                    if (File.Exists(s_file))
                        foreach (string line in File.ReadAllLines(s_file, Encoding.UTF8))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length != 3) continue;
                            string key = Unescape(p[1]), v = Unescape(p[2]);
                            if (p[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) s_values[key] = i;
                            else if (p[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) s_values[key] = f;
                            else if (p[0] == "s") s_values[key] = v;
                        }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + s_file + ": " + e.Message); }
                return s_values;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        private static void Set(string key, object value) { lock (s_lock) { Values[key] = value; Save(); } }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock) return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) { if (Values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (s_lock) { Values.Clear(); Save(); } }

        public static void Save()
        {
            lock (s_lock)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values)
                {
                    string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                    string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
                }
                try { File.WriteAllText(s_file, sb.ToString(), new UTF8Encoding(false)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + s_file + ": " + e.Message); }
            }
        }

        /// <summary>Drops the in-memory copy; the file is read again on next use (EngineHost.Reset).</summary>
        internal static void ForgetLoaded() { lock (s_lock) { s_values = null; } }
    }
}
