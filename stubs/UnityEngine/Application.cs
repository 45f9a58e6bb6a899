// Stand-in for the Unity engine (not the real engine): Application, Time, Screen, Display, Debug, PlayerPrefs and their enums.
using System;
using System.Collections.Generic;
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

        internal static bool HasLogListeners => logMessageReceived != null;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>{working directory}/Assets; '/' separators.</summary>
        public static string dataPath => Path.Combine(Environment.CurrentDirectory, "Assets").Replace('\\', '/');
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath != null ? Path.GetFullPath(EngineHost.StreamingAssetsPath).Replace('\\', '/') : dataPath + "/StreamingAssets";
        /// <summary>{working directory}/persistent, created on first use.</summary>
        public static string persistentDataPath
        {
            // Unlike Unity, which uses a per-user folder, this stub uses a folder in the working
            // directory and creates it on each read.
            get
            {
                string path = Path.Combine(Environment.CurrentDirectory, "persistent");
                try { Directory.CreateDirectory(path); } catch (Exception) { }
                return path.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Fixed values: Unity reports the real running platform and whether it is the editor.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isWebPlayer => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always English here; Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        public static string unityVersion => "5.6.7f1";

        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// This stub only logs the address, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        /// <summary>
        /// This stub only logs the script, cut after 200 characters, while Unity runs it in the
        /// hosting web page.
        /// </summary>
        public static void ExternalEval(string script) =>
            Debug.Log("Application.ExternalEval: " + (script != null && script.Length > 200 ? script.Substring(0, 200) + "..." : script));
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)EngineHost.RealSeconds;

        private static float s_timeScale = 1f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(0f, value); }
    }

    public static class Screen
    {
        private static int s_width = 1920, s_height = 1080;
        public static int width => s_width;
        public static int height => s_height;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// This stub only stores the numbers and the flag; Unity changes the real screen mode. A
        /// width or height of zero or less keeps its old value.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) s_width = width;
            if (height > 0) s_height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>The one monitor: its system size is 1920x1080.</summary>
    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Fixed at 1920x1080, while Unity gives the monitor's real size.
        /// </summary>
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    /// <summary>Each message is one line on standard output: "[Log] msg", "[Warning] msg", "[Error] msg", "[Exception] ...".</summary>
    public static class Debug
    {
        private static readonly object s_lock = new object();

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        private static void Write(LogType type, string text, string stackTrace)
        {
            lock (s_lock)
            {
                Console.Out.WriteLine("[" + type + "] " + text);
                Console.Out.Flush();
            }
            if (Application.HasLogListeners)
            {
                string st = stackTrace ?? Environment.StackTrace;
                EngineHost.PostLogCallback(() => Application.RaiseLog(text, st, type));
            }
        }

        public static void Log(object message) => Write(LogType.Log, Text(message), null);
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
        public static void LogError(object message) => Write(LogType.Error, Text(message), null);

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace,
                exception?.StackTrace ?? "");
    }

    /// <summary>Strings kept in memory and written to {persistentDataPath}/playerprefs.txt on every change (read lazily),
    /// one "s", key, value line each, tab-separated.</summary>
    public static class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, string> s_values;
        private static string s_file;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, string>();
                s_file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                try
                {
                    if (File.Exists(s_file))
                        foreach (string line in File.ReadAllLines(s_file, Encoding.UTF8))
                        {
                            string[] p = line.Split('\t');
                            if (p.Length == 3 && p[0] == "s") s_values[Unescape(p[1])] = Unescape(p[2]);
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

        public static void SetString(string key, string value) { lock (s_lock) { Values[key] = value ?? ""; Save(); } }
        public static string GetString(string key) { lock (s_lock) return Values.TryGetValue(key, out string v) ? v : ""; }
        public static bool HasKey(string key) { lock (s_lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) { if (Values.Remove(key)) Save(); } }

        public static void Save()
        {
            lock (s_lock)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values) sb.Append("s\t").Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
                try { File.WriteAllText(s_file, sb.ToString(), new UTF8Encoding(false)); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + s_file + ": " + e.Message); }
            }
        }
    }
}
