// Stand-in for the Unity engine (not the real engine): SystemInfo, DeviceType, the Android JNI
// wrappers (AndroidJavaObject, AndroidJavaClass, AndroidJavaRunnable) and Profiling.Profiler.
using System;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    /// <summary>Facts about the machine, read from the running process. There is no graphics device.</summary>
    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get
            {
                var os = Environment.OSVersion;
                if (os.Platform == PlatformID.Win32NT) return "Windows " + os.Version;
                if (os.Platform == PlatformID.MacOSX) return "Mac OS X " + os.Version;
                return "Linux " + os.Version + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
            }
        }

        public static string graphicsDeviceVersion => "Null Device";
        public static string graphicsDeviceName => "Null Device";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string deviceModel => "PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static int systemMemorySize => 4096;
        public static int processorCount => Environment.ProcessorCount;
    }

    /// <summary>Work posted to the Android UI thread.</summary>
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// There is no Java VM here: constructing one throws, as in Unity off Android, so callers see
    /// the failure at once instead of silently calling nothing.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android (" + className + ")");
        }

        protected AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) => default(T);
        public void SetStatic<T>(string fieldName, T val) { }
        public IntPtr GetRawObject() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new PlatformNotSupportedException("AndroidJavaClass is only available on Android (" + className + ")");
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }

        /// <summary>The pixel bytes a texture holds in memory, 0 for anything else.</summary>
        public static int GetRuntimeMemorySize(Object o)
        {
            var t = o as Texture2D;
            if (t == null) return 0;
            int bpp = t.format == TextureFormat.Alpha8 ? 1 : t.format == TextureFormat.RGB24 ? 3 : 4;
            return t.width * t.height * bpp;
        }

        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}
