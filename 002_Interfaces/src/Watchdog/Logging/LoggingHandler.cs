using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The watchdog's log: keeps the latest entries for the GUIs, prints each on the console and
/// writes them to the watchdog logfile. Info entries go to the file only when DetailedFileLogging is set. Safe to call from
/// worker threads.
/// </summary>
public static class LoggingHandler
{
    /// <summary>
    /// Oldest entries are dropped beyond this count.
    /// </summary>
    public const int MaxEntries = 500;

    private static readonly object _lock = new object();
    private static readonly List<LoggingEntry> _entries = new List<LoggingEntry>();

    public static bool DetailedFileLogging { get; set; }

    /// <summary>
    /// Scroll position of the GUIs' log view.
    /// </summary>
    public static Vector2 LoggingScrollViewPosition { get; set; }

    public static void AddLogEntry(LoggingEntry.EntryType type, string message)
    {
        LoggingEntry entry = new LoggingEntry(type, message);
        Debug.Log("Watchdog " + entry.GetLoggingString());

        lock (_lock)
        {
            _entries.Add(entry);
            if (_entries.Count > MaxEntries)
            {
                _entries.RemoveRange(0, _entries.Count - MaxEntries);
            }
        }

        try
        {
            switch (type)
            {
                case LoggingEntry.EntryType.Info:
                    if (DetailedFileLogging)
                    {
                        WatchdogLogfileHandler.Instance.LogInfo(entry.Message);
                    }
                    break;
                case LoggingEntry.EntryType.Warning:
                    WatchdogLogfileHandler.Instance.LogWarning(entry.Message);
                    break;
                default:
                    WatchdogLogfileHandler.Instance.LogError(entry.Message, type == LoggingEntry.EntryType.PlayerError ? "Player" : "");
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Watchdog logfile not written: " + e.Message);
        }
    }

    /// <summary>
    /// A copy of the entries, oldest first.
    /// </summary>
    public static List<LoggingEntry> GetLoggingList()
    {
        lock (_lock)
        {
            return new List<LoggingEntry>(_entries);
        }
    }
}
