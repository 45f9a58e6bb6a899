/*
 * Static holder for the factory service. Unlike the other locators, Shutdown first shuts down the
 * held service, releasing its factory, and then clears the reference, so Provide must have been
 * called before Shutdown.
 */
namespace VLCTexture.Plugin
{
    public static class MediaPlayerFactoryServiceLocator
    {
        private static IMediaPlayerFactoryService _mediaPlayerFactoryService;

        public static IMediaPlayerFactoryService GetService()
        {
            return _mediaPlayerFactoryService;
        }

        public static void Provide(IMediaPlayerFactoryService mediaPlayerFactoryService)
        {
            _mediaPlayerFactoryService = mediaPlayerFactoryService;
        }

        public static void Shutdown()
        {
            _mediaPlayerFactoryService.Shutdown();
            _mediaPlayerFactoryService = null;
        }
    }
}
