/*
 * Provides a static locator for the movie plugin service, plus a service that builds a one-line
 * version summary from the detected device, the VLC version reported by the media player factory
 * and the plugin version.
 */
namespace VLCTexture.Plugin
{
    public static class MoviePluginServiceLocator
    {
        private static IMoviePluginService _moviePluginService;

        public static IMoviePluginService GetService()
        {
            return _moviePluginService;
        }

        public static void Provide(IMoviePluginService moviePluginService)
        {
            _moviePluginService = moviePluginService;
        }

        public static void Shutdown()
        {
            _moviePluginService = null;
        }
    }

    public class MoviePluginService : IMoviePluginService
    {
        private readonly IDeviceService _deviceService;
        private readonly IMediaPlayerFactoryService _mediaPlayerFactoryService;

        public MoviePluginService(IDeviceService deviceService, IMediaPlayerFactoryService mediaPlayerFactoryService)
        {
            _deviceService = deviceService;
            _mediaPlayerFactoryService = mediaPlayerFactoryService;
        }

        public string GetFormattedVersionInformation()
        {
            // Reading MediaPlayerFactory creates the factory if it does not exist yet, so this
            // call can trigger VLC initialization.
            return string.Format("Device: {0} VLC: {1} Plugin: {2}", _deviceService.CurrentDevice, _mediaPlayerFactoryService.MediaPlayerFactory.Version, MoviePluingVersion.GetVersionFormatted());
        }
    }
}
