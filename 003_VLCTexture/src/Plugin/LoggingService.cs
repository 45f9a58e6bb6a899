/*
 * Adapts an ILogger to the logging service interface: each method forwards its message to the
 * wrapped logger, and Logger exposes that logger so other code, such as the media player factory,
 * can use it directly.
 */
using VLCTexture.Declarations.Internal;

namespace VLCTexture.Plugin
{
    public class LoggingService : ILoggingService
    {
        private readonly ILogger _logger;

        public LoggingService(ILogger logger)
        {
            _logger = logger;
        }

        public ILogger Logger
        {
            get { return _logger; }
        }

        public void Debug(string debug)
        {
            _logger.Debug(debug);
        }

        public void Info(string info)
        {
            _logger.Debug(info);
        }

        public void Warning(string warn)
        {
            _logger.Warning(warn);
        }

        public void Error(string error)
        {
            _logger.Error(error);
        }
    }
}
