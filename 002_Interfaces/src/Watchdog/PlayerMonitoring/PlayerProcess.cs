/*
 * Supervises one player executable through a single shared instance: Start launches it, Kill ends
 * it, Reset drops the handle, and a thread-pool timer runs PeriodicalCheck, which calls Start
 * whenever FindRunningProcess finds no live process. Only the process this instance started, held
 * in _process, is watched. Every read or change of _process and _checkTimer happens under _lock,
 * because the timer callback runs on a worker thread while the other calls come from the watchdog.
 * Restarts happen only after StartPeriodicalCheck has been called.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Watchdog.PlayerMonitoring
{
    /// <summary>
    /// The supervised player executable (config "playerPath", with the arguments of config
    /// "playerArguments", started in the watchdog's working folder). Start launches it unless the
    /// process it started still runs, Kill ends that process, and the periodical check restarts it
    /// when it has gone away. Reset only forgets the process handle, for a player that quits or
    /// disconnects on its own.
    /// </summary>
    public class PlayerProcess
    {
        private static readonly PlayerProcess _instance = new PlayerProcess();

        public static PlayerProcess Instance
        {
            get { return _instance; }
        }

        private readonly object _lock = new object();
        /// <summary>
        /// Null until Start succeeds, and null again after Kill, Reset or a failed start.
        /// </summary>
        private Process _process;
        /// <summary>
        /// Non-null exactly while the periodical check is on, so it serves as the on/off flag for
        /// starting and stopping.
        /// </summary>
        private Timer _checkTimer;

        /// <summary>
        /// Seconds between two checks; config "PlayerProcessCheckInterval", default 10.
        /// </summary>
        private float _checkInterval = 10;

        private PlayerProcess()
        {
        }

        public bool IsRunning
        {
            get
            {
                lock (_lock)
                {
                    return FindRunningProcess() != null;
                }
            }
        }

        public void Start()
        {
            lock (_lock)
            {
                // Checking under the same lock as the launch keeps a timer callback and a direct
                // call from starting two players.
                if (FindRunningProcess() != null)
                {
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Player process is already running.");
                    return;
                }

                string playerPath = GetPlayerPath();
                // A missing config key gives null here, which is then logged as an empty path.
                if (string.IsNullOrEmpty(playerPath) || !File.Exists(playerPath))
                {
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, "Player executable not found: " + playerPath);
                    return;
                }

                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(playerPath, ConfigManager.Instance.GetString("playerArguments"));
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    // With shell execution off, the path must name the executable itself.
                    startInfo.UseShellExecute = false;
                    _process = Process.Start(startInfo);
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Player process started: " + playerPath);
                }
                catch (Exception e)
                {
                    _process = null;
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, "Player process could not be started: " + e.Message);
                }
            }
        }

        public void Kill()
        {
            lock (_lock)
            {
                Process process = FindRunningProcess();
                if (process == null)
                {
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, "No player process to kill.");
                    return;
                }

                try
                {
                    process.Kill();
                    // Waits at most five seconds for the exit; the handle is dropped below whether
                    // or not the process has gone by then.
                    process.WaitForExit(5000);
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, "Player process killed.");
                }
                catch (Exception e)
                {
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, "Player process could not be killed: " + e.Message);
                }
                // Cleared even when Kill threw, so the next Start launches a new process.
                _process = null;
            }
        }

        public void Reset()
        {
            lock (_lock)
            {
                if (_process != null)
                {
                    // Releases only the handle; a process that still runs is left running.
                    _process.Dispose();
                }
                _process = null;
            }
        }

        public void StartPeriodicalCheck()
        {
            lock (_lock)
            {
                // A second call while the check is on keeps the existing timer and its interval.
                if (_checkTimer != null)
                {
                    return;
                }

                if (ConfigManager.Instance.HasProperty("PlayerProcessCheckInterval"))
                {
                    _checkInterval = ConfigManager.Instance.GetFloat("PlayerProcessCheckInterval");
                }
                // The interval is in seconds and floored at one second: 10 gives 10000 ms, 0.25
                // gives 250 and so 1000 ms, and a negative value also gives 1000.
                int period = Math.Max(1000, (int)(_checkInterval * 1000));
                // The first check comes one period after the start, then one every period.
                _checkTimer = new Timer(PeriodicalCheck, null, period, period);
            }
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting player process check.");
        }

        public void StopPeriodicalCheck()
        {
            lock (_lock)
            {
                if (_checkTimer == null)
                {
                    return;
                }
                _checkTimer.Dispose();
                _checkTimer = null;
            }
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Stopping player process check.");
        }

        private void PeriodicalCheck(object state)
        {
            // IsRunning and Start each take the lock on their own; Start checks again, so a player
            // started in between is not launched twice.
            if (!IsRunning)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, "Player process is not running. Restarting it...");
                Start();
            }
        }

        /// <summary>
        /// The started process while it lives. Other processes of the same name are not taken for
        /// it: the watchdog and other players may run from the same executable.
        /// </summary>
        private Process FindRunningProcess()
        {
            try
            {
                // An exited process counts as not running, and so does one whose state cannot be
                // read; that failure is logged.
                if (_process != null && !_process.HasExited)
                {
                    return _process;
                }
            }
            catch (Exception e)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, "Player process check failed: " + e.Message);
            }
            return null;
        }

        private static string GetPlayerPath()
        {
            if (!ConfigManager.Instance.HasProperty("playerPath"))
            {
                return null;
            }
            // A relative path is taken from the working folder (the process start needs it absolute).
            string path = FileHandler.ConvertPath(ConfigManager.Instance.GetString("playerPath"));
            // A relative path is resolved against the current directory; an empty result is passed
            // on for Start to reject.
            return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
        }
    }
}
