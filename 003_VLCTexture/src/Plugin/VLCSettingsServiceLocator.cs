/*
 * Static holder for the VLC settings service: Provide stores the instance, GetService returns it,
 * and Shutdown clears it back to null.
 */
namespace VLCTexture.Plugin
{
    public static class VLCSettingsServiceLocator
    {
        private static IVLCSettingsService _vlcSettingsService;

        public static IVLCSettingsService GetService()
        {
            return _vlcSettingsService;
        }

        public static void Provide(IVLCSettingsService vlcSettingsService)
        {
            _vlcSettingsService = vlcSettingsService;
        }

        public static void Shutdown()
        {
            _vlcSettingsService = null;
        }
    }
}
