/*
 * Static holder for the one shared device service: Provide stores it, GetService returns it or
 * null before Provide, and Shutdown clears it.
 */
namespace VLCTexture.Plugin
{
    public static class DeviceServiceLocator
    {
        private static IDeviceService _deviceService;

        public static IDeviceService GetService()
        {
            return _deviceService;
        }

        public static void Provide(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        public static void Shutdown()
        {
            _deviceService = null;
        }
    }
}
