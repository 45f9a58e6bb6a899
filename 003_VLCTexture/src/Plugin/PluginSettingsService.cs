/*
 * Holds the plugin settings object and detects the running operating system. DeviceService matches
 * substrings of Unity's operating system string in a fixed order, so the first match wins, and it
 * keeps the result in a static field shared by every instance.
 */
using UnityEngine;

namespace VLCTexture.Plugin
{
    public class PluginSettingsService : IPluginSettingsService
    {
        public PluginSettings Settings
        {
            get; set;
        }
    }

    public class DeviceService : IDeviceService
    {
        static Device _device;

        public DeviceService()
        {
            TryToFindCurrentDevice();
        }

        public Device CurrentDevice
        {
            get { return _device; }
        }

        private static void TryToFindCurrentDevice()
        {
            if (SystemInfo.operatingSystem.Contains("Android"))
            {
                _device = Device.Android;
                return;
            }

            if (SystemInfo.operatingSystem.Contains("Windows"))
            {
                _device = Device.Windows;
                return;
            }

            if (SystemInfo.operatingSystem.Contains("Mac OS"))
            {
                _device = Device.MacOSX;
                return;
            }

            if (SystemInfo.operatingSystem.Contains("iPhone OS"))
            {
                _device = Device.IOS;
                return;
            }

            // Any string containing none of the four markers becomes Unknown.
            _device = Device.Unknown;
        }
    }

}
