/*
 * Provides one PlayerLogfileHandler, created on first access, that passes "player" and the
 * FileAndUnityLog method at Verbose level to the base LogfileHandler. Its saved-logfile limit
 * comes from configuration when that setting exists.
 */
using UnityEngine;
using Logging;

public class PlayerLogfileHandler : LogfileHandler
{
    private static PlayerLogfileHandler _instance;

    private PlayerLogfileHandler() :
        base("log", "player", ".log", Logging.LogfileHandler.LogMethodType.FileAndUnityLog, LogfileHandler.LogLevel.Verbose)
    {
        // This default of 31 stays only when the config has no MaxSavedLogfiles property.
        MaxSavedLogfiles = 31;

        if (ConfigManager.Instance.HasProperty("MaxSavedLogfiles"))
        {
            MaxSavedLogfiles = ConfigManager.Instance.GetInt("MaxSavedLogfiles");
        }
    }

    public static PlayerLogfileHandler Instance
    {
        get
        {
            // The handler is built on the first read, so the config is consulted once and later
            // reads return the same object.
            if (_instance == null)
            {
                _instance = new PlayerLogfileHandler();
            }

            return _instance;
        }
    }
}
