using System;
using UnityEngine;
using Watchdog.Interfaces;

namespace Watchdog.PlayerMonitoring
{
    /// <summary>
    /// Starts the player process and polls its status through the NetworkInterface on a timer. Both
    /// follow config values read in Init.
    /// </summary>
    public class PlayerMonitoringManager : MonoBehaviour
    {
        #region Fields
        private float _playerStatusMonitoringInterval; //seconds
        private bool _activePlayerStatusMonitoring;

        private bool _autoPlayerGuarding;

        private NetworkInterface _networkInterface;

        #endregion

        #region Initializing

        public void Init()
        {
            // set autoPlayerGuarding variable
            _autoPlayerGuarding = true;
            // Autostart stays enabled when the key is absent.
            if (ConfigManager.Instance.HasProperty("autostartPlayer"))
            {
                _autoPlayerGuarding = ConfigManager.Instance.GetBool("autostartPlayer");
            }

            // Start delayed to be sure that guard status is configured
            Invoke("StartPlayerProcessDelayed", 1.0F);

            // 30 seconds unless PlayerStatusCheckInterval is configured.
            // StartPlayerStatusMonitoring reads it when it starts the timer, so it must be set
            // first.
            _playerStatusMonitoringInterval = 30; // seconds
            if (ConfigManager.Instance.HasProperty("PlayerStatusCheckInterval"))
            {
                _playerStatusMonitoringInterval = ConfigManager.Instance.GetFloat("PlayerStatusCheckInterval");
            }

            // Get the NetworkInterface
            _networkInterface = Guard.GetInstance().GetNetworkInterface;
        }

        #endregion

        #region Monitoring
        /// <summary>
        /// Start process and status monitoring.
        /// </summary>
        public void StartMonitoring()
        {
            // start playerProcess-Monitoring
            StartPlayerProcessMonitoring();

            // start playerStatus-Monitoring
            StartPlayerStatusMonitoring();
        }

        /// <summary>
        /// Stop process and status monitoring.
        /// </summary>
        public void StopMonitoring()
        {
            // Stop playerProcess-Monitoring
            StopPlayerProcessMonitoring();

            // Stop playerStatus-Monitoring
            StopPlayerStatusMonitoring();
        }

        /// <summary>
        /// Start frequent playerProcess check.
        /// </summary>
        public void StartPlayerProcessMonitoring()
        {
            // Check autoGuarding
            if (_autoPlayerGuarding)
            {
                // start playerProcess-Monitoring
                PlayerProcess.Instance.StartPeriodicalCheck();
            }
        }

        /// <summary>
        /// Stop frequent playerProcess check.
        /// </summary>
        public void StopPlayerProcessMonitoring()
        {
            // Stops regardless of the autostart setting, unlike the start path.
            PlayerProcess.Instance.StopPeriodicalCheck();
        }

        /// <summary>
        /// Delayed start of playerProcess. If no playerProcess is already running, it will be started.
        /// </summary>
        private void StartPlayerProcessDelayed()
        {
            string message = String.Empty;

            // Check autoGuarding
            if (_autoPlayerGuarding)
            {
                // Reached only with autostart enabled, one second after Init.
                PlayerProcess.Instance.Start();
            }
            else
            {
                message = "The Autostart of the WELSANIAOctopusPlayer is disabled. Player has to be started manually.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, message);
            }
        }

        /// <summary>
        /// Start frewuentel playerStatus check.
        /// </summary>
        public void StartPlayerStatusMonitoring()
        {
            // The flag keeps a second InvokeRepeating from doubling the status checks.
            if (!_activePlayerStatusMonitoring)
            {
                _activePlayerStatusMonitoring = true;
                // The first check comes one interval after start, e.g. 30 seconds with the
                // default.
                InvokeRepeating("PerformPeriodicalPlayerStatusCheck", _playerStatusMonitoringInterval, _playerStatusMonitoringInterval);
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting player status check.");
            }
            else
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't start player status check. Player status check is already active.");
            }
        }

        /// <summary>
        /// Stop frequent playerStatus check.
        /// </summary>
        public void StopPlayerStatusMonitoring()
        {
            if (_activePlayerStatusMonitoring)
            {
                _activePlayerStatusMonitoring = false;
                CancelInvoke("PerformPeriodicalPlayerStatusCheck");
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Stopping player status check.");
            }
            else
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't stop player status check. Player status check isn't active.");
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>
        /// Method which are called from invokeRepeating. This method calls the actuall check.
        /// </summary>
        private void PerformPeriodicalPlayerStatusCheck()
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Performing frequent player status check.");
            // _networkInterface is set in Init, so checks started before Init have no interface to
            // call.
            _networkInterface.CheckPlayerStatus();
        }

        #endregion

    }
}
