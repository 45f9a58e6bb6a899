/*
 * Provides one WatchdogLogfileHandler, created on first access, that passes "watchdog" and the
 * File method at Verbose level to the base LogfileHandler, leaving MaxSavedLogfiles untouched.
 */
using UnityEngine;
using Logging;

public class WatchdogLogfileHandler : LogfileHandler
{
    private static WatchdogLogfileHandler _instance;

    private WatchdogLogfileHandler() :
        base("log", "watchdog", ".log", Logging.LogfileHandler.LogMethodType.File, LogfileHandler.LogLevel.Verbose)
    {
    }

    public static WatchdogLogfileHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WatchdogLogfileHandler();
            }

            return _instance;
        }
    }
}
