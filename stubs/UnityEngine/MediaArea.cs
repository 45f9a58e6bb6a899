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
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    /// <summary>Work posted to the Android UI thread.</summary>
    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// There is no Java VM here: constructing one throws, as in Unity off Android, so callers see
    /// the failure at once instead of silently calling nothing.
    /// </summary>
    public class AndroidJavaObject
    {
        protected AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public T GetStatic<T>(string fieldName) => default(T);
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
        /// <summary>The pixel bytes a texture holds in memory, 0 for anything else.</summary>
        public static int GetRuntimeMemorySize(Object o)
        {
            var t = o as Texture2D;
            if (t == null) return 0;
            return t.width * t.height * t.BytesPerPixel;
        }
    }
}
