/*
 * Polls a LifeRay web service on a repeating timer, downloads update archives into the Guard
 * inbox, verifies and extracts them, and passes their contents to the CommandManager. Init reads
 * the configuration and must run before StartPeriodicalCheck. Each timer tick runs
 * HandlePeriodicalCheck, which asks whether an update exists and which channel is assigned, then
 * stops the timer and starts a WebClient download. Download and unzip results come back through
 * callbacks that set boolean flags, and Update consumes those flags each frame to touch
 * PlayerPrefs, the Guard state and coroutines, restarting the timer after extraction or after a
 * failure. The PlayerPrefs key updateDownloaded marks a package on disk that was not yet handled,
 * so Init resumes it on the next start.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Watchdog;
using Watchdog.Commands;
using Watchdog.Interfaces.LifeRay;
using System.Net;
using System.ComponentModel;
using System.IO;

namespace Watchdog.Interfaces
{
    /// <summary>
    /// Kept as a single instance through Instance; Awake assigns it, so Instance is null until the
    /// component has awoken, and if several components awake, the last one is kept.
    /// </summary>
    public class LifeRayInterface : MonoBehaviour
    {
        #region Fields

        // Singleton Instance
        private static LifeRayInterface _instance;

        // Variables
        private string _webServiceURL;
        /// <summary>
        /// Builds the query strings appended to _webServiceURL; every request URL is the configured
        /// base URL followed by one of these commands.
        /// </summary>
        private LifeRay.Commands _commands;

        /// <summary>
        /// Used both as the delay before the first check and as the period between checks; 300 by
        /// default, or LifeRayCheckInterval from the config.
        /// </summary>
        private float _interval; // seconds

        private CommandManager _commandManager;
        private FileHandler _fileHandler;
        private string _inboxDirectory;
        private string _outboxDirectory;

        /// <summary>
        /// Channel reported by the server on the last check; it is empty after a failed request,
        /// which suppresses the download, and becomes _currentChannel only after a package has been
        /// downloaded.
        /// </summary>
        private string _newChannel;
        /// <summary>
        /// Channel of the installed content, read from channelID in the config and written back
        /// there by SaveChannel; comparing it with _newChannel chooses an incremental or a full
        /// package.
        /// </summary>
        private string _currentChannel;

        /// <summary>
        /// Result of the last update query; it is cleared before each request so that a failed
        /// request counts as no update.
        /// </summary>
        private bool _updateAvailable;

        /// <summary>
        /// WebClient for LifeRay Update Request.
        /// </summary>
        private WebClient _webClient;

        /// <summary>
        /// Timestamp of the current check; it is sent with the update and incremental download
        /// commands and used to name the downloaded zip, and it stays empty until the first check.
        /// </summary>
        private string _dateTimeString;

        // Callback Flags
        private bool _updatePackageDownloaded; // file download complete
        /// <summary>
        /// Set together with a failure flag by the callbacks; Update answers by restarting the
        /// periodic check and clearing _working.
        /// </summary>
        private bool _resetLiferayHandling; // revert all liferay handling
        private bool _updatePackageUnzipped; // unzipping complete
        /// <summary>
        /// Set when the zip check fails; the callback has already deleted the file, so Update only
        /// drops the updateDownloaded key.
        /// </summary>
        private bool _corrptedArchiveDownloaded;
        /// <summary>
        /// Set on a failed, cancelled or short download; Update deletes the file at
        /// _fullZipfilePath and drops the updateDownloaded key.
        /// </summary>
        private bool _updatePackageDownloadError;
        // Method Flags
        private bool _checkLocalTimetableUpdates;

        /// <summary>
        /// _working can't reset in a callback method.
        /// </summary>       
        private bool _working;

        /// <summary>
        /// True while the InvokeRepeating timer runs; it keeps StartPeriodicalCheck from scheduling
        /// a second repetition.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// False when no web service URL is configured; StartPeriodicalCheck and
        /// CancelPeriodicalCheck then only log.
        /// </summary>
        private bool _isValidConfiguration;
        /// <summary>
        /// Filled by the unzip callback together with _zipfileInfo and read by Update; both
        /// describe the last extracted archive.
        /// </summary>
        private List<FileSystemInfo> _contentList;
        private FileInfo _zipfileInfo;
        /// <summary>
        /// One handler serves both the check and the unzip; each callback takes it back from
        /// AsyncState.
        /// </summary>
        private ZipFileHandler _zipfileHandler;
        /// <summary>
        /// Target path of the current WebClient download; the completion handler reads it again,
        /// and so does the error cleanup in Update.
        /// </summary>
        private string _fullZipfilePath;
        #endregion

        /// <summary>
        /// A CancelAsync call on this client is reported as Cancelled and handled like a failed
        /// download.
        /// </summary>
        public WebClient WebClient
        {
            get { return _webClient; }
        }

        /// <summary>
        /// Written by webClient_DownloadProgressChanged and zeroed before each download together
        /// with the other two progress values.
        /// </summary>
        public long BytesReceived
        {
            get;
            private set;
        }

        public long BytesToReceive
        {
            get;
            private set;
        }

        public int ProgressPercentage
        {
            get;
            private set;
        }


        public static LifeRayInterface Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only registers the singleton; configuration is read later in Init, so Instance exists
        /// before the component is usable.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        /// <summary>
        /// Constants
        /// </summary>
        private const float _defaultCheckInterval = 300.0F;

        #region Unity Methods

        /// <summary>
        /// Sets up everything the timer and the callbacks rely on: the URL, the interval, the
        /// channels and the converted directories.
        /// </summary>
        public void Init()
        {
            _webClient = InitialitzeWebClient();

            _fileHandler = new FileHandler();

            // Overwritten a few lines later by CheckLiferayConfigurationIsValid; this value only
            // holds while the config values are read.
            _isValidConfiguration = true; // true by default

            // Get webservice properties
            _webServiceURL = InitializeWebserviceURL();

            _currentChannel = InitializeCurrentChannelID();

            _interval = InitializeCheckInterval(_defaultCheckInterval);

            _checkLocalTimetableUpdates = InitializeCheckLocalTimetableUpdates();

            _isValidConfiguration = CheckLiferayConfigurationIsValid(_webServiceURL);

            // Starting with both channels equal means the first check downloads an incremental
            // package, unless the server assigns a different channel.
            _newChannel = _currentChannel;
            _dateTimeString = string.Empty;

            // define directories
            _inboxDirectory = Guard.InboxDirectory;
            _outboxDirectory = Guard.OutboxDirectory;

            _zipfileHandler = new ZipFileHandler(_inboxDirectory, _outboxDirectory);

            // erstmal die Pfade des Windows System in Linux Pfadschreibweise überführen.
            ConvertPaths();

            // Generate Liferay Commands
            _commands = new LifeRay.Commands();

            // Handle Update if needed during initialisation of Guard (guard is waiting for this update interface).
            if (PlayerPrefs.HasKey("updateDownloaded"))
            {
                // A package was downloaded in an earlier run but never extracted; it is handled
                // now if Guard is already Blocked or Guarding, and otherwise once Guard reaches
                // one of those states.
                if ((Guard.State == Guard.Status.Blocked) || (Guard.State == Guard.Status.Guarding))
                {
                    HandleUpdate();
                }
                else
                {
                    StartCoroutine(WaitForStableState());
                }
            }
        }

        /// <summary>
        /// Runs on Unity's main thread each frame and turns the flags set by the WebClient and zip
        /// callbacks into actions. Each flag is cleared before its action runs, so one callback
        /// causes one action.
        /// </summary>
        private void Update()
        {
            if (_updatePackageDownloaded)
            {
                _updatePackageDownloaded = false;

                // set updateDownloadedFlag to true;
                PlayerPrefs.SetString("updateDownloaded", "true");

                // Persists the adopted channel and starts handling the inbox, now or once Guard is
                // stable.
                UpdatePackageDownloaded();
            }
            // Reached after a corrupt archive or a failed download; the timer was stopped before
            // the download started, so it is started again here.
            if (_resetLiferayHandling)
            {
                _resetLiferayHandling = false;

                // reset coroutine
                StartPeriodicalCheck();
                _working = false;
            }

            // The timestamp and the flag removal come before the archive is deleted and its
            // content handled; after that, Guard leaves UnzippingUpdate and the timer restarts.
            if (_updatePackageUnzipped)
            {
                _updatePackageUnzipped = false;

                // save update datetime, overwrite last update DateTime.
                SaveUpdateDateTime();

                // remove updateDownloaded flag from player prefs
                RemoveUpdateFlagFromPlayerPrefs();

                // manage update content
                ManageUpdatePackage(_zipfileInfo, _contentList);

                // reset guard state
                Guard.GetInstance().SetGuardState(Guard.Status.Guarding);

                // reset coroutine
                StartPeriodicalCheck();
                // Cleared only after the restart; CancelPeriodicalCheck refuses to stop the timer
                // while this is true.
                _working = false;
            }

            if (_corrptedArchiveDownloaded)
            {
                _corrptedArchiveDownloaded = false;

                // remove updateDownloaded flag from player prefs
                RemoveUpdateFlagFromPlayerPrefs();
            }

            if (_updatePackageDownloadError)
            {
                _updatePackageDownloadError = false;

                // delete corrupted package
                FileInfo fileInfo = new FileInfo(_fullZipfilePath);
                // Removes the partial or broken file at the path given to DownloadFileAsync; the
                // _resetLiferayHandling flag raised with this one restarts the timer.
                DeleteZipfile(fileInfo);

                // remove updateDownloaded flag from player prefs
                RemoveUpdateFlagFromPlayerPrefs();
            }

            // Checked every frame while enabled, so CommandManager is called on each frame for as
            // long as UPDATE-timetable.xml is present in the outbox.
            if (_checkLocalTimetableUpdates)
            {
                if (File.Exists(_outboxDirectory + "/" + "UPDATE-timetable.xml"))
                {
                    ManageTimetableUpdateLocalFile();
                }
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Update the interval time which are used to check for new updates from Liferay Server.
        /// </summary>
        /// <param name="interval"></param>
        public void SetPeriodicalCheckInterval(float interval)
        {
            // Cancel and restart pick up the new interval. If the cancel is refused because an
            // update is being handled, _isActive stays true and the restart only logs. The running
            // timer then keeps the old interval until it is next restarted after the update.
            CancelPeriodicalCheck();
            _interval = interval;
            StartPeriodicalCheck();
        }

        /// <summary>
        /// Start periodical check for lifeRay updates.
        /// </summary>
        public void StartPeriodicalCheck()
        {
            if (!_isValidConfiguration)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't start Liferay check. Liferay-Interface isn't configured correctly. Please check the config file.");
                return;
            }

            if (!_isActive)
            {
                _isActive = true;
                // The first call comes after one full interval, not immediately; with the default
                // of 300 the first check runs five minutes after start. The string must match the
                // method name, because InvokeRepeating looks the method up by name.
                InvokeRepeating("CheckLifeRayPeriodically", _interval, _interval);
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting LifeRay check.");
            }
            else
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't start Liferay check. Liferay-Interface is already active.");
            }
        }

        /// <summary>
        /// Cancel periodical check for LifeRay updates.
        /// </summary>
        public void CancelPeriodicalCheck()
        {
            if (!_isValidConfiguration)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't start Liferay check. Liferay-Interface isn't configured correctly. Please check the config file.");
                return;
            }

            // While _working is set, the timer is left running.
            if (_isActive && !_working)
            {
                _isActive = false;
                CancelInvoke("CheckLifeRayPeriodically");
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Stopping LifeRay check.");
            }
            else
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Couldn't stop Liferay check. Liferay-Interface isn't active.");
            }
        }

        /// <summary>
        /// Request IEnumerator for update request WebRequest.
        /// </summary>
        public IEnumerator ExecuteUpdateRequestCommand()
        {
            // Reset first, so that an error response leaves no update flagged.
            _updateAvailable = false;

            string fullCommandString = _webServiceURL + _commands.CheckForUpdateCommand(_dateTimeString);

            Debug.Log(fullCommandString);

            WWW wwwReqeust = new WWW(fullCommandString);

            yield return wwwReqeust;

            if (!string.IsNullOrEmpty(wwwReqeust.error))
            {
                string message = "Liferay Error while checking for channel updates: " + wwwReqeust.error;
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
                yield break;
            }
            // Convert.ToBoolean accepts True or False in any letter case; any other body throws
            // FormatException, and _updateAvailable stays false.
            _updateAvailable = Convert.ToBoolean(wwwReqeust.text);
        }

        /// <summary>
        /// Request IEnumerator for assigned channel WebRequest.
        /// </summary>
        public IEnumerator ExecuteAssignedChannelCommand()
        {
            string fullCommandString = _webServiceURL + _commands.GetAssignedChannelCommand();

            Debug.Log(fullCommandString);

            WWW wwwReqeust = new WWW(fullCommandString);

            yield return wwwReqeust;

            if (!string.IsNullOrEmpty(wwwReqeust.error))
            {
                string message = "Error while requesting the assigned channel:" + wwwReqeust.error;
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);

                // An empty channel blocks the download in HandlePeriodicalCheck, even when an
                // update is flagged.
                _newChannel = string.Empty;
                yield break;
            }
            _newChannel = wwwReqeust.text;
        }

        /// <summary>
        /// Download path that uses WWW and holds the whole archive in memory. On success, the new
        /// channel is adopted and saved before the bytes are written, and the package is then
        /// handled in the same way as on the WebClient path.
        /// </summary>
        public IEnumerator ExecuteLifeRayUpdateCommand(string command)
        {
            string fullCommandString = _webServiceURL + command;

            Debug.Log(fullCommandString);

            WWW wwwReqeust = new WWW(fullCommandString);

            yield return wwwReqeust;

            Debug.Log(wwwReqeust.bytesDownloaded.ToString());

            if (!string.IsNullOrEmpty(wwwReqeust.error))
            {
                string message = "Error while downloading an update archive. WWW-Request Error: " + wwwReqeust.error;
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);
                yield break;
            }

            _currentChannel = _newChannel;
            SaveChannel();

            // Named with the current time and the now-current channel, not with _dateTimeString.
            SaveZipfile(wwwReqeust.bytes);

            // Handle if guard is in a state where update pkgs can be handled
            // else wait until this state is reached.
            if ((Guard.State == Guard.Status.Blocked) || (Guard.State == Guard.Status.Guarding))
            {
                HandleUpdate();
            }
            else
            {
                StartCoroutine(WaitForStableState());
            }
        }

        /// <summary>
        /// Used by the periodic check. Zeroing the progress keeps the completion handler from
        /// comparing the file against the previous download's size.
        /// </summary>
        public void ExecuteLifeRayUpdateCommandWebClient(string command)
        {
            // reset progress indicators
            BytesReceived = 0;
            BytesToReceive = 0;
            ProgressPercentage = 0;

            string fullCommandString = _webServiceURL + command;

            Debug.Log(fullCommandString);

            DownloadZipfile(fullCommandString);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// sets coroutine HandlePeriodicalCheck().
        /// </summary>
        private void CheckLifeRayPeriodically()
        {
            // InvokeRepeating can only call a method, so this method starts the coroutine for it.
            StartCoroutine(HandlePeriodicalCheck());
        }

        /// <summary>
        /// Periodical check for LifeRay updates. Download update package if available.
        /// </summary>
        /// <returns></returns>
        private IEnumerator HandlePeriodicalCheck()
        {
            string message = "Performing frequent LifeRay check... ";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);

            // Get current DateTime String
            _dateTimeString = _commands.GenerateDateTimeString();

            // check if an update is available.
            yield return StartCoroutine(ExecuteUpdateRequestCommand());

            // Get assigned channel number.
            yield return StartCoroutine(ExecuteAssignedChannelCommand());

            // download update package if assignedChannel changed or new
            // updates for the current channel are available.
            if (_updateAvailable && !string.IsNullOrEmpty(_newChannel))
            {
                // Stops further ticks before the download, so no later check starts another
                // download on the busy WebClient; the timer restarts after extraction or after a
                // failure.
                CancelPeriodicalCheck();

                // reset update flag
                _updateAvailable = false;

                string command = string.Empty;

                // Same channel: an incremental package since _dateTimeString. Otherwise: the full
                // package of the new channel. For example, with current channel A and a server
                // answer of B, the full package for B is fetched, and B becomes current once the
                // download completes.
                if (_newChannel == _currentChannel)
                {
                    message = "Channel update available... downloading incremental update package";
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);

                    // Get incremental command string for LifeRay Web service
                    command = _commands.GetDownloadIncrementalPackageCommand(_dateTimeString);
                }
                else
                {
                    message = "New channel assignment... downloading full channel package";
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);

                    // Get full command string for LifeRay Web service
                    command = _commands.GetDownloadFullChannelPackageCommand();
                }

                ExecuteLifeRayUpdateCommandWebClient(command);
            }
            else
            {
                message = "No LifeRay-Update available.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            }
        }

        /// <summary>
        /// Marks the interface as working, then starts an asynchronous zip check for every file in
        /// the inbox; each file that passes goes on to extraction through ZipfileCheckedCallback.
        /// </summary>
        private void HandleUpdate()
        {
            _working = true;

            string message = "Checking inbox for update packages...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);

            DirectoryInfo di = new DirectoryInfo(_inboxDirectory);
            FileInfo[] files = di.GetFiles();

            if (files.Length > 0)
            {
                foreach (FileInfo fileInfo in files)
                {
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Checking Update-Package: " + fileInfo.Name + " this can a while.");

                    // Every check shares the one _zipfileHandler passed as state, and each
                    // callback reads the file it reports from that handler.
                    _zipfileHandler.BeginCheckZipFile(fileInfo.Name, new AsyncCallback(ZipfileCheckedCallback), _zipfileHandler);
                }
            }
            else
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "No updates available");
            }
        }

        /// <summary>
        /// Switches Guard to UnzippingUpdate before extraction begins; Update sets it back to
        /// Guarding once the unzip flag is seen.
        /// </summary>
        private void BeginExtractArchive(FileInfo fileInfo)
        {
            Guard.GetInstance().SetGuardState(Guard.Status.UnzippingUpdate);
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Extracting Update-Package: " + fileInfo.Name);
            _zipfileHandler.BeginUnzipFile(fileInfo.Name, new AsyncCallback(UnzippingFileCompletedCallback), _zipfileHandler);
        }

        /// <summary>
        /// On failure, deletes the file, raises the reset and corrupt flags for Update and returns
        /// Guard to Guarding; on success, it chains straight into extraction.
        /// </summary>
        private void ZipfileCheckedCallback(IAsyncResult asyncResult)
        {
            _zipfileHandler = (ZipFileHandler)asyncResult.AsyncState;
            bool zipFileIsOK = _zipfileHandler.EndCheckZipFile(asyncResult);
            FileInfo fileInfo = _zipfileHandler.GetZifileInfo();

            if (!zipFileIsOK)
            {
                string message = "Corrupt Update Package received. Resetting update progress. Deleting corrupt package.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);

                DeleteZipfile(fileInfo);

                _resetLiferayHandling = true;
                _corrptedArchiveDownloaded = true;

                // change back guard state
                Guard.GetInstance().SetGuardState(Guard.Status.Guarding);
            }
            else
            {
                BeginExtractArchive(fileInfo);
            }
        }

        /// <summary>
        /// Handle the update package: delete zipfile and manage the content.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="contentList"></param>
        private void ManageUpdatePackage(FileInfo fileInfo, List<FileSystemInfo> contentList)
        {
            // The zip is deleted first; the extracted entries in contentList remain for
            // CommandManager.
            DeleteZipfile(fileInfo);

            _commandManager = CommandManager.GetInstance();
            _commandManager.HandleUpdatePackage(contentList);
        }

        private void ManageTimetableUpdateLocalFile()
        {
            _commandManager = CommandManager.GetInstance();
            _commandManager.HandleTimetableLocalFile("UPDATE-timetable.xml");
        }

        /// <summary>
        /// Convert Windows System path into Linux path. Works both ways.
        /// </summary>
        private void ConvertPaths()
        {
            // Both directories pass through FileHandler.ConvertPath, so every later Path.Combine
            // and file call uses the converted form.
            _inboxDirectory = FileHandler.ConvertPath(_inboxDirectory);
            _outboxDirectory = FileHandler.ConvertPath(_outboxDirectory);
        }

        /// <summary>
        /// Save the new channel name at the config file.
        /// </summary>
        private void SaveChannel()
        {
            // Every config element whose name is channelID receives _newChannel, and Save rewrites
            // the whole file. Each config element needs a name attribute; otherwise, reading Value
            // throws NullReferenceException.
            string destFile = Application.streamingAssetsPath + "/" + "watchdog_config.xml";
            FileHandler.ConvertPath(destFile);

            XmlDocument xmlFile = new XmlDocument();
            xmlFile.Load(destFile);

            XmlNodeList nodeList = xmlFile.SelectNodes("configuration/config");

            foreach (XmlNode node in nodeList)
            {
                string name = (node.Attributes["name"]).Value;

                if (name.Equals("channelID"))
                {
                    node.InnerText = _newChannel;
                }
            }
            xmlFile.Save(destFile);
        }

        private void SaveZipfile(byte[] data)
        {
            try
            {
                // Second-resolution timestamp, with the time part written like 14.05.09; two saves
                // for one channel in the same second target the same file.
                string dateTimeString = DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss");
                string fileName = ReplaceInvalidFileNameChars(dateTimeString + "_" + _currentChannel + ".zip");
                string outpath = Path.Combine(_inboxDirectory, fileName);

                // WriteAllBytes overwrites a file of the same name. If it throws, the catch logs
                // the message and the updateDownloaded key is not set, so the package is not
                // resumed on the next start.
                File.WriteAllBytes(outpath, data);

                // set updateDownloaded playerPrefs
                PlayerPrefs.SetString("updateDownloaded", "true");

            }
            catch (Exception e)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, e.Message);
            }
        }

        private void DeleteZipfile(FileInfo zipFileInfo)
        {
            // Deletes by name inside the inbox, so the file removed is the inbox entry with that
            // name, whatever directory the FileInfo points to.
            _fileHandler.DeleteFile(_inboxDirectory, zipFileInfo.Name);
        }

        /// <summary>
        /// Joins the parts of _dateTimeString with '.', so a time part 10:15:30 becomes 10.15.30.
        /// An empty _dateTimeString yields a name such as _B.zip for channel B.
        /// </summary>
        private string GenerateZipFilename()
        {
            string dateTimeString = String.Empty;

            string[] dateTimeStringArray = _dateTimeString.Split(':');

            for (int i = 0; i < dateTimeStringArray.Length; i++)
            {
                if (i == dateTimeStringArray.Length - 1)
                {
                    // add last element, no separator sign!
                    dateTimeString += dateTimeStringArray[i];
                }
                else
                {
                    // add element, one full stop is separator sign
                    dateTimeString += dateTimeStringArray[i] + ".";
                }
            }

            // Named after the channel being downloaded; it becomes the current one once the download succeeds.
            string fileName = ReplaceInvalidFileNameChars(dateTimeString + "_" + _newChannel + ".zip");

            return Path.Combine(_inboxDirectory, fileName);
        }

        /// <summary>
        /// Each character listed by Path.GetInvalidFileNameChars becomes '_'; for example, a/b.zip
        /// becomes a_b.zip. The list depends on the platform; on Windows it includes ':'.
        /// </summary>
        private static string ReplaceInvalidFileNameChars(string fileName)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            char[] chars = fileName.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// Generate DateTime String for LifeRay Service and save it in the PlayerPrefs.
        /// </summary>
        private void SaveUpdateDateTime()
        {
            // Local time without a zone offset: a time of 14:05:09 is joined to the date part with
            // 'T'.
            DateTime now = DateTime.Now;

            string datePartString = now.ToString("yyyy-MM-dd");
            string timePartString = now.ToString("HH:mm:ss");
            string dateTimeString = datePartString + "T" + timePartString;

            // Written only after a successful extraction.
            PlayerPrefs.SetString("lastUpdateDate", dateTimeString);
        }

        private void RemoveUpdateFlagFromPlayerPrefs()
        {
            // Once the key is removed, a restart no longer handles the inbox from Init.
            PlayerPrefs.DeleteKey("updateDownloaded");
        }

        /// <summary>
        /// Polls once per second, so handling starts up to a second after Guard reaches Guarding or
        /// Blocked; otherwise it keeps waiting.
        /// </summary>
        private IEnumerator WaitForStableState()
        {
            // wait until guard is in one of the stable states
            while ((Guard.State != Guard.Status.Guarding) && (Guard.State != Guard.Status.Blocked))
            {
                yield return new WaitForSeconds(1.0f);
            }

            HandleUpdate();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// The handlers are attached once here, and every download reuses this client.
        /// </summary>
        private WebClient InitialitzeWebClient()
        {
            WebClient webClient = new WebClient();
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
            return webClient;
        }

        /// <summary>
        /// Only sets flags. Each of the three failure branches also sets _resetLiferayHandling, so
        /// Update restarts the timer.
        /// </summary>
        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs eventArguments)
        {
            if (eventArguments.Error != null)
            {
                string message = "Error while downloading a update package. Error: " + eventArguments.Error.Message;
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);

                _resetLiferayHandling = true;
                _updatePackageDownloadError = true;
            }
            else if (eventArguments.Cancelled)
            {
                string message = "Downloading a update package was cancelled";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);

                _resetLiferayHandling = true;
                _updatePackageDownloadError = true;
            }
            // The file on disk is compared, as the last progress event may come after this one;
            // without a content length (BytesToReceive -1 or none reported) it is not compared.
            else if (BytesToReceive > 0 && new FileInfo(_fullZipfilePath).Length != BytesToReceive)
            {
                string message = "Update package wasn't downloaded completely";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, message);

                _resetLiferayHandling = true;
                _updatePackageDownloadError = true;
            }
            else
            {
                _updatePackageDownloaded = true;
            }

        }

        /// <summary>
        /// Overwrites the public progress values on each event; TotalBytesToReceive is -1 when the
        /// server sends no length.
        /// </summary>
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs eventArguments)
        {
            BytesReceived = eventArguments.BytesReceived;
            BytesToReceive = eventArguments.TotalBytesToReceive;
            ProgressPercentage = eventArguments.ProgressPercentage;
        }

        /// <summary>
        /// The server's channel is adopted only now. A failed download therefore leaves
        /// _currentChannel unchanged, and the next check asks for the same full package again.
        /// </summary>
        private void UpdatePackageDownloaded()
        {
            _currentChannel = _newChannel;
            SaveChannel();

            // Handle if guard is in a state where update pkgs can be handled
            // else wait until this state is reached.
            if ((Guard.State == Guard.Status.Blocked) || (Guard.State == Guard.Status.Guarding))
            {
                HandleUpdate();
            }
            else
            {
                StartCoroutine(WaitForStableState());
            }
        }

        /// <summary>
        /// Only stores the results and sets _updatePackageUnzipped; Update performs the follow-up
        /// steps.
        /// </summary>
        private void UnzippingFileCompletedCallback(IAsyncResult asyncResult)
        {
            _zipfileHandler = (ZipFileHandler)asyncResult.AsyncState;
            _zipfileHandler.EndUnzipFile(asyncResult);

            _contentList = _zipfileHandler.GetZipFileList();
            _zipfileInfo = _zipfileHandler.GetZifileInfo();

            _updatePackageUnzipped = true;
        }

        #endregion

        /// <summary>
        /// Method for debugging issues with LifeRayInterface only. Else use PackageManager for full integration.
        /// </summary>
        /// <param></param>
        public void UpdatePackageDownloadedDEBUG(string channelName)
        {
            // Same steps as UpdatePackageDownloaded: adopts and saves _newChannel, then handles
            // the inbox now or once Guard is stable.
            _currentChannel = _newChannel;
            SaveChannel();

            // Handle if guard is in a state where update pkgs can be handled
            // else wait until this state is reached.
            if ((Guard.State == Guard.Status.Blocked) || (Guard.State == Guard.Status.Guarding))
            {
                HandleUpdate();
            }
            else
            {
                StartCoroutine(WaitForStableState());
            }
        }

        /// <summary>
        /// Starts the asynchronous download; the result arrives through the handlers attached in
        /// InitialitzeWebClient. new Uri throws UriFormatException for a URL that is not absolute.
        /// WebClient runs one request at a time, so a call while it is busy throws
        /// NotSupportedException.
        /// </summary>
        public void DownloadZipfile(string fullCommandString, string zipFileName = ""  )
        {
            Uri downloadPath = new Uri(fullCommandString);

            if (String.IsNullOrEmpty(zipFileName))
            {
                _fullZipfilePath = GenerateZipFilename();
            }
            else
            {
                _fullZipfilePath = zipFileName;
            }

            // _fullZipfilePath is set before the download starts, because the completion handler
            // and the error cleanup both read it.
            _webClient.DownloadFileAsync(downloadPath, _fullZipfilePath);
        }

        /// <summary>
        /// Get configured webserviceURL from config reader.
        /// </summary>
        /// <returns></returns>
        private string InitializeWebserviceURL()
        {
            // Stays empty when the key is missing, which marks the configuration as invalid.
            string webServiceURL = String.Empty;

            // Get webservice properties
            if (ConfigManager.Instance.HasProperty("LifeRayWebService"))
            {
                webServiceURL = ConfigManager.Instance.GetString("LifeRayWebService");
            }
            return webServiceURL;
        }

        /// <summary>
        /// Get configured channelID from config reader.
        /// </summary>
        /// <returns></returns>
        private string InitializeCurrentChannelID()
        {
            // Stays empty when the key is missing; any non-empty server answer then differs from
            // it, so the first download is a full package.
            string channelID = String.Empty;

            if (ConfigManager.Instance.HasProperty("channelID"))
            {
                channelID = ConfigManager.Instance.GetString("channelID");
            }
            return channelID;
        }

        /// <summary>
        /// Get configured checkInterval from config reader.
        /// </summary>
        /// <returns></returns>
        private float InitializeCheckInterval(float defaultCheckIntervall)
        {
            float checkInterval = defaultCheckIntervall;

            if (ConfigManager.Instance.HasProperty("LifeRayCheckInterval"))
            {
                // Read with GetInt, so the config can only give whole seconds;
                // SetPeriodicalCheckInterval accepts fractions later.
                checkInterval = ConfigManager.Instance.GetInt("LifeRayCheckInterval");
            }
            return checkInterval;
        }

        /// <summary>
        /// Get configured flag, timteable checking from config reader.
        /// </summary>
        /// <returns></returns>
        private bool InitializeCheckLocalTimetableUpdates()
        {
            // Off when the key is missing, so Update then never looks for a local timetable file.
            bool checkLocalTimetableUpdates = false;

            if (ConfigManager.Instance.HasProperty("CheckLocalTimeTableUpdates"))
            {
                checkLocalTimetableUpdates = ConfigManager.Instance.GetBool("CheckLocalTimeTableUpdates");
            }
            return checkLocalTimetableUpdates;
        }

        /// <summary>
        /// Check if WebService is configured.
        /// </summary>
        /// <param name="webserviceURL"></param>
        /// <returns></returns>
        private bool CheckLiferayConfigurationIsValid(string webserviceURL)
        {
            // Only emptiness is checked; a malformed URL passes this check and fails later, when a
            // request is built.
            bool isValidConfiguration = true;

            if (String.IsNullOrEmpty(webserviceURL))
            {
                isValidConfiguration = false;
                string message = "Liferay isn't configured correctly. No Liferay-Update-Service is used.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, message);
            }
            return isValidConfiguration;
        }
    }
}
