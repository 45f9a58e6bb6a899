/*
 * Logs each error message that Guard.ErrorReceived passes in, as a PlayerError entry.
 */
using Watchdog;

namespace Watchdog.ErrorHandling
{
    public class ErrorHandler
    {
        private enum ErrorType
        {
            None,
            ModuleError,
            CriticalError
        }

        private ErrorType _errorType;

        public ErrorHandler()
        {
        }

        public void HandleError(int errorType, string errorMessage, string errorInformation)
        {
            // The integer is cast without a range check: 0 is None, 1 ModuleError, 2
            // CriticalError; any other value gives an unnamed ErrorType, not an exception.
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
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.PlayerError, message);
        }
    }
}
