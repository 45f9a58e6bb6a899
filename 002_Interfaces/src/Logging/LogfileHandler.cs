/*
 * Writes log messages to the Unity console, to a text file, or to both, after filtering them by
 * level. The constructor makes sure folderName exists under Application.persistentDataPath and
 * creates the file for the current short-date string, named filename_date.extension. Every entry
 * goes through LogEntry, which holds lockObject while it checks the level and writes. Before each
 * file write the date string is compared; when it has changed, output switches to that day's file
 * and the oldest matching files beyond MaxSavedLogfiles are deleted. The file helpers lock the
 * same object, and C# locks may be re-entered on one thread.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;

namespace Logging
{
    /// <summary>
    /// Handles Unity's log entries of "Debug.Log()".<br />
    /// Log entries are also beeing written into a textfile in application's persistent data folder.<br />
    /// </summary>
    public class LogfileHandler
    {
        #region typedefs

        /// <summary>
        /// Only the level check and the console dispatch read these values; their numeric order is
        /// never compared.
        /// </summary>
        public enum LogType
        {
            WARNING = 0,
            ERROR,
            INFO,
            TIME
        }
        /// <summary>
        /// Selects the output in LogEntry; any value outside these three writes to both outputs.
        /// </summary>
        public enum LogMethodType
        {
            UnityLog,
            File,
            FileAndUnityLog
        }
        public enum LogLevel
        {
            Error = 0,
            Warning,
            Verbose
        }

        #endregion

        #region fields

        // Logging
        protected string _LogfileName;
        protected string _LogfileExtension;
        protected DirectoryInfo _LoggingDirectory;
        protected FileInfo _CurrentLogfile;
        protected string _CurrentDataStr;

        /// <summary>
        /// Public fields that are read on each LogEntry call, so a change takes effect with the
        /// next entry.
        /// </summary>
        public LogMethodType LogMethod = LogMethodType.FileAndUnityLog;
        public LogLevel LoggingLevel = LogLevel.Verbose;

        /// <summary>
        /// Upper bound on kept files; it is enforced only after a day change or when
        /// MaxSavedLogfiles is set.
        /// </summary>
        private int _maxSavedLogfiles = 31;

        // Re-usage for Coroutine callbacks
        private object lockObject = new object();

        #endregion

        #region ctors

        /// <summary>
        /// Order matters: the date string must be set before CreateNewLogfile reads CurrentDataStr,
        /// and the directory must exist before the file is created in it. Old files are not pruned
        /// here.
        /// </summary>
        public LogfileHandler(string folderName, string filename, string extension)
        {
            _LogfileName = filename;
            _LogfileExtension = extension;
            _CurrentDataStr = GetCurrentDataAsString();
            _LoggingDirectory = HandleLoggingDirectory(folderName);
            _CurrentLogfile = CreateNewLogfile(_LoggingDirectory.FullName, filename, CurrentDataStr, extension);
        }

        /// <summary>
        /// Runs the three-argument constructor first, so the directory and file are created even
        /// when logMethod is UnityLog.
        /// </summary>
        public LogfileHandler(string folderName, string filename, string extension, LogMethodType logMethod, LogLevel logLevel) : this(folderName, filename, extension)
        {
            LogMethod = logMethod;
            LoggingLevel = logLevel;
        }

        #endregion

        #region properties

        public string CurrentDataStr { get { return _CurrentDataStr; } }
        public int MaxSavedLogfiles
        {
            get { return _maxSavedLogfiles; }
            // Setting the limit prunes at once, deleting the oldest matching files beyond the new
            // value.
            set
            {
                _maxSavedLogfiles = value;
                HandleLogfileAmount(_LoggingDirectory, _LogfileName, _maxSavedLogfiles);
            }
        }

        #endregion

        #region log methods

        public virtual void LogWarning(string text, string prefix = "")
        {
            LogEntry(LogType.WARNING, text, prefix);
        }

        public virtual void LogError(string text, string prefix = "")
        {
            LogEntry(LogType.ERROR, text, prefix);
        }

        public virtual void LogTime(string text, string prefix = "")
        {
            LogEntry(LogType.TIME, text, prefix);
        }

        public virtual void LogInfo(string text, string prefix = "")
        {
            LogEntry(LogType.INFO, text, prefix);
        }

        public virtual void LogEntry(LogType type, string text, string prefix = "")
        {
            // Null or empty text is dropped before any locking or level check.
            if (string.IsNullOrEmpty(text))
                return;
            lock (lockObject)
            {
                // The level filter runs first, then the switch picks the output; FileAndUnityLog
                // and any unlisted value write to both.
                if (CheckLoggingLevel(type, LoggingLevel))
                {
                    switch (LogMethod)
                    {
                        case LogMethodType.UnityLog:
                            {
                                AddLogEntryToUnityLog(type, text, prefix);
                                break;
                            }
                        case LogMethodType.File:
                            {
                                AddLogEntryToFile(type, text, prefix);
                                break;
                            }
                        case LogMethodType.FileAndUnityLog:
                        default:
                            {
                                AddLogEntryToUnityLog(type, text, prefix);
                                AddLogEntryToFile(type, text, prefix);
                                break;
                            }
                    }
                }
            }
        }

        #endregion

        #region protected methods

        protected virtual void AddLogEntryToFile(LogType type, string text, string prefix)
        {
            // CheckCreateNewLogfile already switches _CurrentLogfile and _CurrentDataStr through
            // its ref arguments when the day changes. Pruning then runs with the new day's file
            // present, so that file counts among the kept ones.
            if (CheckCreateNewLogfile(ref _CurrentLogfile, ref _CurrentDataStr))
            {
                CreateNewLogfile(_LoggingDirectory.FullName, _LogfileName, CurrentDataStr, _LogfileExtension);
                HandleLogfileAmount(_LoggingDirectory, _LogfileName, _maxSavedLogfiles);
            }

            // Never assume that any of your Unity Engine methods will be called from the main thread.
            // Commands for e.g. File or Network access are most likely to be called from other threads.
            lock (lockObject)
            {
                // http://stackoverflow.com/questions/15505443/unity3d-appending-to-a-text-file
                try
                {
                    // Example: prefix "Net", type INFO and text "ok" give the current
                    // DateTime.ToString(), a space, then "Net - INFO: ok".
                    string logEntry = CreateLogfileEntry(type, DateTime.Now, text, prefix);

                    // The file is opened in append mode and closed for every entry, so each line
                    // is flushed when the call returns. Any failure is only reported to the Unity
                    // error log, and the entry is lost.
                    using (StreamWriter writer = new StreamWriter(_CurrentLogfile.FullName, true, Encoding.Default))
                    {
                        writer.WriteLine(logEntry);
                        writer.Close();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Couldn't write to Logfile. Is import_log.txt being accessed by another application with write access? Error: " + e.Message);
                }
            }
        }

        protected virtual void AddLogEntryToUnityLog(LogType type, string text, string prefix)
        {
            string unityLogEntry = CreateUnityLogEntry(type, text, prefix);
            // ERROR and WARNING map to Unity's error and warning calls; INFO, TIME and any other
            // value go to Debug.Log.
            switch (type)
            {
                case LogType.ERROR:
                    {
                        Debug.LogError(unityLogEntry);
                        break;
                    }
                case LogType.WARNING:
                    {
                        Debug.LogWarning(unityLogEntry);
                        break;
                    }
                case LogType.INFO:
                case LogType.TIME:
                default:
                    {
                        Debug.Log(unityLogEntry);
                        break;
                    }
            }
        }

        #region Utilities

        protected virtual bool CheckLoggingLevel(LogType entryType, LogLevel currentLogLevel)
        {
            // INFO and TIME entries pass only at Verbose; a level value outside the enum logs
            // nothing.
            bool shouldLog = false;
            // Wenn LoggingLevel auf Error gestellt wurde: nur schreiben, wenn Eintrag als Error flagged
            // Wenn LoggingLevel auf Warnings gestellt wurde: schreiben wenn Eintrag als Warning ODER Error flagged

            if (currentLogLevel == LogLevel.Error && entryType == LogType.ERROR)
            {
                shouldLog = true;
            }
            else if (currentLogLevel == LogLevel.Warning)
            {
                if (entryType == LogType.WARNING || entryType == LogType.ERROR)
                {
                    shouldLog = true;
                }
            }
            else if (currentLogLevel == LogLevel.Verbose)
            {
                shouldLog = true;
            }
            return shouldLog;
        }

        /// <summary>
        /// Compares the current date string with the stored one. On a change it creates or reopens
        /// the new day's file and updates both ref targets, so it returns true once per change.
        /// ToShortDateString follows the current culture, so a culture change alone also counts as
        /// a new day.
        /// </summary>
        protected virtual bool CheckCreateNewLogfile(ref FileInfo currentLogfile, ref string currentDateStr)
        {
            bool dateChanged = false;
            string actualDate = GetCurrentDataAsString();

            if (!actualDate.Equals(CurrentDataStr))
            {
                dateChanged = true;
                currentLogfile = CreateNewLogfile(_LoggingDirectory.FullName, _LogfileName, actualDate, _LogfileExtension);
                currentDateStr = actualDate;
            }

            return dateChanged;
        }

        protected virtual string GetCurrentDataAsString()
        {
            // Returns the culture-dependent short date; the same string names the file once its
            // slashes become underscores.
            return DateTime.Now.ToShortDateString();
        }

        // create or get existing logging folder
        protected virtual DirectoryInfo HandleLoggingDirectory(string folderName)
        {
            // Resolves folderName under Unity's persistent data folder and creates it, with any
            // missing parents, if it is absent.
            string path = Path.Combine(Application.persistentDataPath, folderName);
            DirectoryInfo loggingDirectory = new DirectoryInfo(path);
            if (!loggingDirectory.Exists)
            {
                loggingDirectory.Create();
            }
            return loggingDirectory;
        }

        /// <summary>
        /// Builds the console form, which has no timestamp: "TYPE: text", or "prefix - TYPE: text"
        /// when a prefix is given.
        /// </summary>
        protected virtual string CreateUnityLogEntry(LogType type, string text, string prefix)
        {
            string logEntry = string.Empty;

            if (string.IsNullOrEmpty(prefix))
            {
                logEntry = type.ToString() + ": " + text;
            }
            else
            {
                logEntry = prefix + " - " + type.ToString() + ": " + text;
            }

            return logEntry;
        }

        /// <summary>
        /// Builds the file form: the same text as the console form, preceded by the entry time and
        /// a space.
        /// </summary>
        protected virtual string CreateLogfileEntry(LogType type, DateTime currentDateTime, string text, string prefix)
        {
            string logEntry = string.Empty;

            if (string.IsNullOrEmpty(prefix))
            {
                logEntry = currentDateTime.ToString() + " " + type.ToString() + ": " + text;
            }
            else
            {
                logEntry = currentDateTime.ToString() + " " + prefix + " - " + type.ToString() + ": " + text;
            }

            return logEntry;
        }

        #region CreateNewLogfile()

        /// <summary>
        /// Creates a new logfile with the current date and time.
        /// </summary>
        /// <returns>New logfile info. If file already exists, existing fileinfo is returned.</returns>
        private FileInfo CreateNewLogfile(string path, string filename, string date, string extension)
        {
            FileInfo info = null;

            lock (lockObject)
            {
                // The path depends only on name, date and extension, so a restart on the same day
                // reuses the existing file and appends to it. A missing file is created empty and
                // closed at once.
                string newLogfilePath = CreateCompleteLogfilePath(path, filename, date, extension);
                info = new FileInfo(newLogfilePath);

                if (!info.Exists)
                {
                    StreamWriter logfile = info.CreateText();
                    logfile.Close();
                }
            }
            return info;
        }

        /// <summary>
        /// Create a default, but platform independend logfilename with the current date and time information as suffix.
        /// </summary>
        /// <returns></returns>
        private string CreateLogFilename(string filename, string date, string extension)
        {
            // Normalises the extension, so "txt" and ".txt" both become ".txt".
            if (!extension.StartsWith("."))
            {
                // Just to be sure nothing goes wrong
                extension = "." + extension;
            }

            // Convert IOS dateformat (2/9/2016) e.g. (it changes Windows OS format to iOS if your region is german for example
            // or keep storing your OS region depending date values
            date = ConvertDateToOutputFormat(date);

            // Example: filename "app", a date string containing slashes, and ".log" give "app_",
            // then the date with underscores, then ".log".
            return filename + "_" + date + extension;
        }

        private string ConvertDateToOutputFormat(string date)
        {
            // Only '/' is replaced; other separators such as dots or hyphens stay as they are.
            return date.Replace("/", "_"); // to USA like output "on every platform"; x_x
        }

        /// <summary>
        /// Deletes the least recently written files until maxSavedLogfiles remain; nothing is
        /// deleted while there are fewer files than the limit.
        /// </summary>
        private void HandleLogfileAmount(DirectoryInfo loggingDirectory, string filename, int maxSavedLogfiles)
        {
            if (loggingDirectory == null || String.IsNullOrEmpty(filename))
            {
                return;
            }

            var logFiles = GetLogfilesFromFolder(loggingDirectory, filename);
            // Example: with 33 matching files and a limit of 31 the two oldest are deleted;
            // exactly 31 deletes none; a limit of 0 deletes every matching file, today's included.
            if (logFiles != null && logFiles.Length >= maxSavedLogfiles)
            {
                var limit = logFiles.Length - maxSavedLogfiles;
                for (int i = 0; i < limit; i++)
                    logFiles[i].Delete();
            }
        }

        private FileInfo[] GetLogfilesFromFolder(DirectoryInfo loggingDirectory, string filename)
        {
            // Matches any file whose name contains filename anywhere, so other files in the folder
            // that contain the same text are counted and may be deleted too. The list is sorted
            // oldest write first, so the deletion loop removes files from the front.
            return loggingDirectory.GetFiles()
                                    .Where(x => x.Name.Contains(filename))
                                    .OrderBy(y => y.LastWriteTimeUtc) // Oldest written first
                                    .ToArray();
        }

        private string CreateCompleteLogfilePath(string path, string filename, string date, string extension)
        {
            string newLogfile = CreateLogFilename(filename, date, extension);
            // Joins the folder path and file name with the platform separator.
            return Path.Combine(path, newLogfile);
        }

        #endregion

        #endregion

        #endregion
    }
}
