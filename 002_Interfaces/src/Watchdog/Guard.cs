/*
 * Unity component that runs the watchdog. Start sizes the window, adds the manager components,
 * loads the config, sets up the inbox and outbox folders and the timetable. Unless an
 * initialisation error occurred, it then initialises the network, command, life-ray,
 * player-communication and monitoring parts, and finally adds the configured GUI. Commands reach
 * it through the static instance. Guarding means the timetable check, life-ray check and player
 * monitoring running together; StartGuarding and StopGuarding switch all three, while the static
 * State records what the watchdog is doing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Watchdog.Commands;
using Watchdog.ErrorHandling;
using Watchdog.Interfaces;
using Watchdog.PlayerMonitoring;
using Process = System.Diagnostics.Process;
using Debug = UnityEngine.Debug;
using ThreadPriority = System.Threading.ThreadPriority;

namespace Watchdog
{
    public class Guard : MonoBehaviour
    {
        public enum Status
        {
            Idle,
            DownloadingUpdate,
            UnzippingUpdate,
            ExecutingCriticalCommand,
            Guarding,
            Offline,
            Blocked
        }
        
        private enum GUITypeEnum
        {
            None,
            Standard,
            Development
        }

        /// <summary>
        ///  Config file name.
        /// </summary>
        public static string ConfigFile = "watchdog_config.xml";

        public static string InboxDirectory;

        public static string OutboxDirectory;

        public static string ConfigPath;

        /// <summary>
        /// Shared by all commands; written through SetGuardState, by player connect and disconnect,
        /// and in Awake.
        /// </summary>
        public static Status State { get; private set; }

        /// <summary>
        /// Set in Awake; Instance and GetInstance both return it.
        /// </summary>
        private static Guard _instance;
        public static Guard Instance
        {
            get { return _instance; }
        }

        // Player handling variables
        private string _playerPath;
        private string _logFilePath;
        private bool _isGuaring;
        private bool _presentationMode;
        /// <summary>
        /// Applied to the watchdog's own process in InitializeWatchdogProzess, lowering its
        /// scheduling priority.
        /// </summary>
        private static ProcessPriorityClass _watchdogProcessPriority = ProcessPriorityClass.BelowNormal;
        /// <summary>
        /// Set by InitialisationError; when true, Start skips InitializeComponents.
        /// </summary>
        private bool _errorOccurred;

        // Interface variables
        private NetworkInterface _networkInterface;
        private LifeRayInterface _lifeRayInterface;

        // Interface variables
        private TimeTableManager _timetableManager;
        private CommandManager _commandManager;

        private PlayerMonitoringManager _playerMonitoringManager;

        private ExternalPlayerCommandServer _playerCommunicationServer;

        private Process _playerProcess;
        private Process _watchdogProcess;
        private bool _playerConnected;
        private float _playerProcessCheckInterval;
        private float _playerStatusCheckInterval;
        /// <summary>
        /// Set from the backup copy callback through SetStartGuadingAgain and consumed in Update,
        /// so StartGuarding runs from Unity's frame loop.
        /// </summary>
        private bool _startingGuardingAgain;

        // GUI Interfaces
        private GUITypeEnum _guiType;
        /// <summary>
        /// Holds an initialisation error raised before any GUI has started; Start shows it one
        /// frame after adding the GUI.
        /// </summary>
        private string _pendingErrorMessage;

        public bool PresentationMode
        {
            get { return _presentationMode; }
        }

        public static ThreadPriority WatchdogThreadPriority { get; private set; }

        public NetworkInterface GetNetworkInterface
        {
            get { return _networkInterface; }
        }

        /// <summary>
        /// The command server is shut down first; StopGuarding then stops the timetable check,
        /// life-ray check and monitoring.
        /// </summary>
        void OnDestroy()
        {
            if (_playerCommunicationServer != null)
            {
                _playerCommunicationServer.Shutdown();
            }

            PlayerProcess.Instance.StopPeriodicalCheck();

            // Stop monitoring player
            StopGuarding();
        }

        void Awake()
        {
            Debug.Log("Resolution: Width " + Screen.width + " height " + Screen.height);
            // Allow Watchdog to run command in background
            Application.runInBackground = true;
            Application.targetFrameRate = 30;
            WatchdogThreadPriority = ThreadPriority.BelowNormal;
            State = Status.Idle;
            // Set in Awake, which Unity runs before any Start, so other components can reach the
            // instance from their own Start.
            _instance = this;
        }

        private IEnumerator Start()
        {

            #region resize
            // Forces a 1024x768 window; the half-second wait gives the resize time before
            // components are added.
            if (Screen.width != 1024 ||
                Screen.height != 768 ||
                Screen.fullScreen )
            {
                Screen.SetResolution(1024, 768, false);
                yield return new WaitForSeconds(0.5f);
            }
            #endregion

            // Components are added before config loading so InitializeTimeTableManager can find
            // TimeTableManager with GetComponent.
            AddComponents();
            yield return StartCoroutine(InitializeCriticalContent());
            // A failed config read or a missing outbox leaves the network, command and monitoring
            // parts uninitialised; the GUI is still added.
            if (!_errorOccurred)
            {
                InitializeComponents();
            }
            AddGUIScript();
            if (_pendingErrorMessage != null)
            {
                // The GUI sets its Instance in its own Start, which runs before this coroutine resumes.
                yield return null;
                ShowCriticalErrorWindow(_pendingErrorMessage);
                _pendingErrorMessage = null;
            }
            
        }

        /// <summary>
        /// Runs every frame: handles a waiting player message and performs a guarding restart
        /// requested from the copy callback.
        /// </summary>
        private void Update()
        {
            HandlePlayerCommunicationServer();
            HandleStartGuardingAsyncCall();
        }

        void OnApplicationQuit()
        {
            StopGuarding();
        }





        private void AddComponents()
        {
            gameObject.AddComponent<NetworkInterface>();
            gameObject.AddComponent<TimeTableManager>();
            gameObject.AddComponent<CommandManager>();
            gameObject.AddComponent<PlayerMonitoringManager>();
            gameObject.AddComponent<LifeRayInterface>();
        }

        /// <summary>
        /// GUITypeEnum.None adds no GUI.
        /// </summary>
        private void AddGUIScript()
        {
            switch (_guiType)
            {
                case GUITypeEnum.Development:
                    gameObject.AddComponent<WatchdogDebugGUI>();
                    break;
                case GUITypeEnum.Standard:
                    gameObject.AddComponent<WatchdogGUI>();
                    break;
            }
        }

        /// <summary>
        /// Order matters: the config supplies playerPath and outboxDirectory for the folders, and
        /// the timetable manager is initialised after them.
        /// </summary>
        private IEnumerator InitializeCriticalContent()
        {
            yield return StartCoroutine(LoadConfig());
            InitializeWorkingDirectorys();
            yield return StartCoroutine(InitializeTimeTableManager());
        }

        /// <summary>
        /// Loads a config.
        /// </summary>
        private IEnumerator LoadConfig()
        {
            ConfigPath = Application.streamingAssetsPath + "/";

            string configFile = ConfigPath + ConfigFile;

            // remove a potential trailing slash because that would cause a DirectoryNotFoundException below
            if (configFile.EndsWith("/"))
            {
                configFile = configFile.TrimEnd('/');
            }

            // we need "file:///" for local files...
            if (!configFile.StartsWith("file:///") && !configFile.StartsWith("http://"))
            {
                configFile = "file:///" + configFile;
            }

            WWW www = new WWW(configFile);
            yield return www;

            // This is a fix because .StartsWith and .EndsWith and .Contains etc. fail for the config.bytes on iOS!!!
            string configTxt = Encoder.ConvertByteArrayToString(www.bytes, "<config");

            // A null result is treated as an unreadable config: loading stops, but the rest of
            // Start still runs with _errorOccurred set.
            if (configTxt == null)
            {
                string message = configFile + " could not be read. Please check your file for any errors(encoding/should contain \"<config\")";
                InitialisationError(message);

                yield break;
            }
            ConfigManager.Instance.LoadConfig(configTxt);

            // Uses the user32 imports below; SW_SHOWMINIMIZED is 2.
            if (ConfigManager.Instance.GetBool("minimizeOnStart"))
            {
                IntPtr hWnd = GetActiveWindow();
                ShowWindow(hWnd, SW_SHOWMINIMIZED);
            }

            _playerPath = ConfigManager.Instance.GetString("playerPath");
            // The stored path is converted here; InitializeOutboxDirectory reads and converts
            // playerPath again on its own.
            _playerPath = FileHandler.ConvertPath(_playerPath);

            if (ConfigManager.Instance.HasProperty("detailedLogging"))
            {
                // Without the key the logger keeps its current setting.
                LoggingHandler.DetailedFileLogging = ConfigManager.Instance.GetBool("detailedLogging");
            }

            _guiType = GUITypeEnum.None;
            if (ConfigManager.Instance.HasProperty("gui"))
            {
                string guiValue = ConfigManager.Instance.GetString("gui");
                if (!string.IsNullOrEmpty(guiValue))
                {
                    // The value is matched ignoring case; an unknown value such as "debug" leaves the GUI off.
                    try
                    {
                        _guiType = (GUITypeEnum)Enum.Parse(typeof(GUITypeEnum), guiValue, true);
                    }
                    catch (ArgumentException)
                    {
                        _guiType = GUITypeEnum.None;
                    }
                }
            }
        }

        private void InitializeInboxDirectory()
        {
            // The inbox lives in the process working folder and is created when missing.
            string inboxPath = Path.Combine(Environment.CurrentDirectory, "inbox");

            if (!Directory.Exists(inboxPath))
            {
                Directory.CreateDirectory(inboxPath);
            }

            InboxDirectory = inboxPath;
        }

        private void InitializeOutboxDirectory()
        {
            if (ConfigManager.Instance.HasProperty("outboxDirectory"))
            {
                // A relative folder is taken from the working folder, as the inbox is.
                string playerRootDirectory = ConfigManager.Instance.GetString("outboxDirectory");
                OutboxDirectory = Path.GetFullPath(FileHandler.ConvertPath(playerRootDirectory));
            }
            else
            {
                // _Data path is "inside" of player path
                string playerFullPath = ConfigManager.Instance.GetString("playerPath");
                playerFullPath = FileHandler.ConvertPath(playerFullPath);
                // Example: a player path ending in Show.exe is cut to Show, giving Show_Data with
                // StreamingAssets under it as the outbox.
                if (playerFullPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    playerFullPath = playerFullPath.Substring(0, playerFullPath.Length - ".exe".Length);
                }
                string playerDataPath = playerFullPath + "_Data";
                // outbox is tied to StreamingAssets
                // NOTE: StreamingAssets need to be there when player is running!
                OutboxDirectory = Path.Combine(playerDataPath, "StreamingAssets");
            }

            // A missing outbox is an initialisation error; the static OutboxDirectory still keeps
            // the checked path.
            if (!Directory.Exists(OutboxDirectory))
            {
                string message = "Outbox directory does not exist. Watchdog could not be started and was shut down.";
                InitialisationError(message);
            }
        }

        private void InitializeWorkingDirectorys()
        {
            InitializeInboxDirectory();
            InitializeOutboxDirectory();
        }

        /// <summary>
        /// Runs only when initialisation had no error; the network server starts first, and the
        /// process priority is set last.
        /// </summary>
        private void InitializeComponents()
        {
            InitializeNetworkInterface();
            InitializeCommandManager();
            InitializeLiveRayInterface();
            InitializePlayerCommunicationServer();
            InitializePlayerMonitoringManager();
            InitializeWatchdogProzess();
        }

        private void HandlePlayerCommunicationServer()
        {
            if (_playerCommunicationServer != null)
            {
                if (_playerCommunicationServer.MessageReceived())
                {
                    _playerCommunicationServer.HandleReceivedMessage();
                }
            }
        }

        /// <summary>
        /// Clears the flag after starting, so one request restarts guarding once.
        /// </summary>
        private void HandleStartGuardingAsyncCall()
        {
            if (_startingGuardingAgain)
            {
                StartGuarding();
                _startingGuardingAgain = false;
            }
        }

        public void StartPlayerProcess()
        {
            PlayerProcess.Instance.Start();
        }

        public void KillPlayerProcess()
        {
            PlayerProcess.Instance.Kill();
        }

        public void InitPlayerProcess()
        {
            PlayerProcess.Instance.Reset();
        }

        /// <summary>
        /// Called when the player connects: asks which program is playing, resets the timetable,
        /// sets the state to Guarding and starts guarding.
        /// </summary>
        public void PlayerIsConnected()
        {
            _playerConnected = true;
            _commandManager.RequestCurrentProgram();
            _timetableManager.ResetTimetable();
            State = Status.Guarding;
            StartGuarding();
        }

        /// <summary>
        /// Undoes the connection: player state NONE, process and current program reset, guarding
        /// stopped, state Idle; the player gets an error message only when OnPlayerHandledMessage
        /// is set.
        /// </summary>
        public void PlayerIsDisconnected()
        {
            _playerConnected = false;
            PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.NONE);
            PlayerProcess.Instance.Reset();
            CommandManager.GetInstance().ResetCurrentProgram();
            StopGuarding();
            State = Status.Idle;
            if (_playerCommunicationServer.OnPlayerHandledMessage)
            {
                _playerCommunicationServer.SendErrorMessage("Connection aborted between Watchdog and his Player!");
            }
        }
        
        public void ResetActivatePresentationModeRequested()
        {
            _playerCommunicationServer.ResetActivatePresentationModeRequested();
        }

        public void UpdateProg(string programName, string updatedContent, int interruptLevel)
        {
            _commandManager.UpdateProgram(programName, updatedContent, interruptLevel);
        }

        /// <summary>
        /// Polled by the command coroutines between their waits; turns false as soon as
        /// PlayerIsDisconnected runs.
        /// </summary>
        public bool CheckPlayerIsConnected()
        {
            return _playerConnected;
        }

        private void WatchdogDebugLog(string message)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, message);
        }

        public static Guard GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Created with the Guard; ErrorReceived passes each report straight to it.
        /// </summary>
        private ErrorHandler _errorHandler = new ErrorHandler();
        public void ErrorReceived(int errorType, string errorMessage, string errorInformation)
        {
            _errorHandler.HandleError(errorType, errorMessage, errorInformation);
        }

        #region WINDOW_FUNCTIONS
        // Minimize
        const int SW_SHOWMINIMIZED = 2;
        // Maximize
        const int SW_SHOWMAXIMIZED = 3;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern System.IntPtr GetForegroundWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern System.IntPtr GetActiveWindow();
        #endregion  // WINDOW_FUNCTIONS





        private void InitializeCommandManager()
        {
            _commandManager = GetComponent<CommandManager>();
            _commandManager.Init();
        }



        private void InitializeNetworkInterface()
        {
            _networkInterface = GetComponent<NetworkInterface>();
            _networkInterface.StartServer();
        }

        private void InitializeLiveRayInterface()
        {
            _lifeRayInterface = GetComponent<LifeRayInterface>();
            _lifeRayInterface.Init();
        }

        private IEnumerator InitializeTimeTableManager()
        {
            _timetableManager = GetComponent<TimeTableManager>();
            yield return StartCoroutine( _timetableManager.Init());
        }

        private void InitializePlayerCommunicationServer()
        {
            _playerCommunicationServer = new ExternalPlayerCommandServer();
            _playerCommunicationServer.Init();
        }

        private void InitializePlayerMonitoringManager()
        {
            _playerMonitoringManager = GetComponent<PlayerMonitoringManager>();
            _playerMonitoringManager.Init();
        }

        private void InitializeWatchdogProzess()
        {
            _watchdogProcess = Process.GetCurrentProcess();
            _watchdogProcess.PriorityClass = _watchdogProcessPriority;
        }

        /// <summary>
        /// Starts the timetable check, life-ray check and player monitoring together; commands call
        /// StopGuarding before touching player files and resume through this when done.
        /// </summary>
        public void StartGuarding()
        {
            _timetableManager.StartPeriodicalCheck();
            _lifeRayInterface.StartPeriodicalCheck();
            _playerMonitoringManager.StartMonitoring();

            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting Player guarding");
            _isGuaring = true;
        }

        public void StopGuarding()
        {
            _timetableManager.CancelPeriodicalCheck();
            _lifeRayInterface.CancelPeriodicalCheck();
            _playerMonitoringManager.StopPlayerStatusMonitoring();

            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Stopping Player guarding");
            _isGuaring = false;
        }

        public bool IsGuarding()
        {
            return _isGuaring;
        }

        /// <summary>
        /// Logs to both the watchdog log and the Unity console before quitting.
        /// </summary>
        public void QuitApplication(string message)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
            Debug.LogError(message);
            Application.Quit();
        }
        /// <summary>
        /// Does not stop the caller; it marks the error so Start skips InitializeComponents.
        /// </summary>
        public void InitialisationError(string message)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
            Debug.LogError(message);
            _errorOccurred = true;
            // The GUI instance only exists once the GUI's Start ran; until then the message waits
            // for it. The error window is used only when a GUI is configured.
            if (_guiType != GUITypeEnum.None && !ShowCriticalErrorWindow(message))
            {
                _pendingErrorMessage = message;
            }
        }

        /// <summary>
        /// Shows the message in the GUI's error window; false while no GUI has started.
        /// </summary>
        private bool ShowCriticalErrorWindow(string message)
        {
            // The standard GUI is tried before the debug GUI.
            if (WatchdogGUI.Instance != null)
            {
                WatchdogGUI.Instance.ShowCriticalErrorWindow(message);
                return true;
            }
            if (WatchdogDebugGUI.Instance != null)
            {
                WatchdogDebugGUI.Instance.ShowCriticalErrorWindow(message);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the static State shared with every command.
        /// </summary>
        public void SetGuardState(Guard.Status status)
        {
            Guard.State = status;
        }

        public void SetStartGuadingAgain()
        {
            _startingGuardingAgain = true;
        }

        /// <summary>
        /// Also clears the command server's pending activation request, so it is applied once.
        /// </summary>
        public void ActivatePresentationMode()
        {
            _presentationMode = true;
            _playerCommunicationServer.ResetActivatePresentationModeRequested();
        }

        public void DeactivatePresentationMode()
        {
            _presentationMode = false;
            _playerCommunicationServer.ResetDeactivatePresentationModeRequested();
        }

        public bool GetPresentationMode()
        {
            return _presentationMode;
        }

        /// <summary>
        /// Presentation requests wait until the player goes from LOADING to PLAYING, and activation
        /// wins when both are pending. A change from PLAYING to STOPPED in presentation mode, with
        /// no new activation pending, ends presentation, resets the timetable and restarts
        /// guarding.
        /// </summary>
        public void HandleNewPlayerStatus(PlayerStatus.PlayerState oldPlayerState, PlayerStatus.PlayerState newPlayerState)
        {
            if (oldPlayerState.Equals(PlayerStatus.PlayerState.LOADING) &&
                newPlayerState.Equals(PlayerStatus.PlayerState.PLAYING))
            {
                if (_playerCommunicationServer.ActivatePresentationModeRequested)
                {
                    ActivatePresentationMode();
                }
                else if (_playerCommunicationServer.DeactivatePresentationModeRequested)
                {
                    DeactivatePresentationMode();
                }
            }
            else if (oldPlayerState.Equals(PlayerStatus.PlayerState.PLAYING) && newPlayerState.Equals(PlayerStatus.PlayerState.STOPPED) && _presentationMode && !_playerCommunicationServer.ActivatePresentationModeRequested)
            {
                DeactivatePresentationMode();
                TimeTableManager.GetInstance().ResetTimetable();
                StartGuarding();
            }
        }
    }
}
