/*
 * Logs each handled error message as an ordinary Error entry, using the same numeric error types
 * as ErrorHandler.
 */
using Watchdog;

namespace Watchdog.ErrorHandling
{
    public class WatchdogErrorHandler
    {
        private enum ErrorType
        {
            None,
            ModuleError,
            CriticalError
        }

        private ErrorType _errorType;

        public WatchdogErrorHandler()
        {
        }

        public void HandleError(int errorType, string errorMessage, string errorInformation)
        {
            // The integer is cast without a range check: 0 is None, 1 ModuleError, 2
            // CriticalError; any other value gives an unnamed ErrorType.
            _errorType = (ErrorType) errorType;
            LogErrorMessage(errorMessage);

            switch (_errorType)
            {
                case ErrorType.ModuleError:
                    break;

                case ErrorType.CriticalError:
                    break;
            }
        }

        private void LogErrorMessage(string message)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
        }
    }
}
