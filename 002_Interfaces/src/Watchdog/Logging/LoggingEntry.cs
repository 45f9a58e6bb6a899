/*
 * Holds one log record that is fixed once made and stamped with the local time when it is created.
 * TypeColor maps its kind to a display color, and GetLoggingString formats it as a single text
 * line.
 */
using System;
using UnityEngine;

/// <summary>
/// One line of the watchdog's log: when, what kind and the text. The GUIs draw it in TypeColor.
/// </summary>
public class LoggingEntry
{
    public enum EntryType
    {
        Info,
        Warning,
        Error,
        PlayerError
    }

    private readonly DateTime _time;
    private readonly EntryType _type;
    private readonly string _message;

    public LoggingEntry(EntryType type, string message)
    {
        _time = DateTime.Now;
        _type = type;
        // A null message is stored as an empty string, so Message and GetLoggingString never yield
        // null.
        _message = message ?? string.Empty;
    }

    public string Message { get { return _message; } }

    public Color TypeColor
    {
        get
        {
            switch (_type)
            {
                case EntryType.Warning:
                    return Color.yellow;
                case EntryType.Error:
                    return Color.red;
                case EntryType.PlayerError:
                    return Color.magenta;
                default:
                    return Color.white;
            }
        }
    }

    public string GetLoggingString()
    {
        // The fixed-width 24-hour stamp makes the text order of these lines match their time
        // order.
        return "[" + _time.ToString("yyyy-MM-dd HH:mm:ss") + "] " + _type + ": " + _message;
    }
}
