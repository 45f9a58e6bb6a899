/*
 * Static holder for the plugin settings service: Provide stores it, GetService returns it, and
 * Shutdown resets it to null so later lookups return null.
 */
namespace VLCTexture.Plugin
{
    public static class PluginSettingsServiceLocator
    {
        private static IPluginSettingsService _pluginSettingsService;

        public static IPluginSettingsService GetService()
        {
            return _pluginSettingsService;
        }

        public static void Provide(IPluginSettingsService pluginSettingsService)
        {
            _pluginSettingsService = pluginSettingsService;
        }

        public static void Shutdown()
        {
            _pluginSettingsService = null;
        }
    }
}
