/*
 * Static holder for the logging service: Provide stores the instance, and GetService returns it,
 * or null before Provide or after Shutdown.
 */
namespace VLCTexture.Plugin
{
    public static class LoggingServiceLocator
    {
        private static ILoggingService _loggingService;

        public static ILoggingService GetService()
        {
            return _loggingService;
        }

        public static void Provide(ILoggingService loggingService)
        {
            _loggingService = loggingService;
        }

        public static void Shutdown()
        {
            _loggingService = null;
        }
    }
}
