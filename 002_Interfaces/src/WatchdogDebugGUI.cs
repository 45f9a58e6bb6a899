/*
 * Runs an on-screen debug console for the watchdog using Unity's immediate-mode GUI. Start loads a
 * list of simulated download packages and a webservice URL from the watchdog's XML config, finds
 * the Guard on the same object and attaches a LifeRaySimulator. FixedUpdate copies the log list
 * and current program into fields, and OnGUI redraws from those copies each GUI pass. The main
 * window shows program, state, log and player controls. A kill confirmation dialog and a critical
 * error dialog are drawn on top of it while their flags are set.
 */
using System;
using System.Xml;


using System.Collections.Generic;




using UnityEngine;

using Watchdog;
using Watchdog.Audio;
using Watchdog.Video;
using Watchdog.Template;
using Watchdog.MediaList;
using Watchdog.Interfaces;

using Watchdog.Rendering;

/// <summary>
/// Expects a Guard component on the same GameObject, because Start reads it with GetComponent and
/// the buttons call it without a null check.
/// </summary>
public class WatchdogDebugGUI : MonoBehaviour
{
    #region Members

    private static WatchdogDebugGUI _instance = null;
    /// <summary>
    /// Stays null until Start runs, and then points to the last instance whose Start ran.
    /// </summary>
    public static WatchdogDebugGUI Instance
    {
        get
        {
            return _instance;
        }
    }

    private Guard _watchdog = null;

    private Rect _watchdogWindowRect;
    private Rect _criticalErrorWindowRect;

    /// <summary>
    /// Set only through ShowCriticalErrorWindow; nothing in this class clears it, so the dialog
    /// stays until the watchdog quits.
    /// </summary>
    private bool _showCritivalErrorWindow;
    private string _criticalErrorMessage;

    private Rect _KillRequestWindowRect;
    private bool _showKillRequestWindow;

    /// <summary>
    /// Replaced with the handler's list on every FixedUpdate; the empty list from Start covers GUI
    /// passes that happen before the first refresh.
    /// </summary>
    private List<LoggingEntry> _loggingList;
    private TimeTableEntry _currentProgram;

    private Vector2 _scrollPosition;
    /// <summary>
    /// Default value, kept when the config has no WebserviceURL element.
    /// </summary>
    private string _liferRayWebserviceURL = "localhost/LifeRay";
    private List<LifeRayPackage> _lifeRayPackageList = new List<LifeRayPackage>();

    /// <summary>
    /// One downloadable entry from the LifeRaySimulation config section. The loader only builds one
    /// when all four values are non-empty.
    /// </summary>
    private struct LifeRayPackage
    {
        #region members
        public string Type;
        public string Channel;
        public string Name;
        public string ZipFilename;
        #endregion

        #region functions
        public LifeRayPackage(string type, string channel, string name, string zipFilename)
        {
            Type = type;
            Channel = channel;
            Name = name;
            ZipFilename = zipFilename;
        }
        #endregion
    }
    #endregion

    #region Unity Functions

    void Start()
    {
        _instance = this;
        // The config is read before anything else uses the package list, and it overwrites the
        // default URL only when the element is present.
        LoadLifeRaySimulationDataFromConfig(ref _liferRayWebserviceURL, ref _lifeRayPackageList);
        _watchdog = GetComponent<Guard>();

        this.gameObject.AddComponent<LifeRaySimulator>();

        // Sizes come from the screen at start-up only. On a 1920x1080 screen the main window is
        // 1910x1070 at (5,5), and each dialog is 400x200 at (760,440), which is centred.
        _watchdogWindowRect = new Rect(5, 5, Screen.width - 10, Screen.height - 10);
        _KillRequestWindowRect = new Rect((Screen.width / 2) - 200, (Screen.height / 2) - 100, 400, 200);
        _criticalErrorWindowRect = new Rect((Screen.width / 2) - 200, (Screen.height / 2) - 100, 400, 200);

        this._showKillRequestWindow = false;
        this._showCritivalErrorWindow = false;
        _loggingList = new List<LoggingEntry>();
    }

    /// <summary>
    /// Takes snapshots at the fixed-step rate so that OnGUI, which can run several times per frame,
    /// only reads fields.
    /// </summary>
    void FixedUpdate()
    {
        _loggingList = LoggingHandler.GetLoggingList();
        _currentProgram = global::Watchdog.Commands.CommandManager.CurrentProgram;
    }

    void OnGUI()
    {
        // IDs 0, 1 and 2 are fixed, so each window keeps its own identity across passes. The
        // dialogs are drawn after the main window.
        GUI.Window(0, _watchdogWindowRect, DoWatchdogWindow, "Watchdog");

        if (_showKillRequestWindow)
        {
            GUI.Window(1, _KillRequestWindowRect, DoKillReqeustWindow, "Kill WELSANIAOctopusPlayer");
        }

        if (_showCritivalErrorWindow)
        {
            GUI.Window(2, _criticalErrorWindowRect, DoCriticalErrorWindow, "Critical Watchdog Error");
        }
    }

    void DoWatchdogWindow(int windowID)
    {
        // Holds focus on the main window only while no dialog is open; otherwise it would take
        // focus back from the kill or error dialog every pass.
        if (!_showKillRequestWindow && !_showCritivalErrorWindow)
        {
            GUI.FocusWindow(windowID);
            GUI.BringWindowToFront(windowID);
        }

        GUILayout.BeginHorizontal("box");
        DrawCurrentProgramBox();
        DrawCurrentWatchdogState();
        DrawLifeRaySimulatorBox();
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical("box");
        // The scroll position is stored on LoggingHandler rather than here, so it lives outside
        // this component.
        LoggingHandler.LoggingScrollViewPosition = GUILayout.BeginScrollView(LoggingHandler.LoggingScrollViewPosition, false, true);
        if (_loggingList.Count != 0)
        {
            foreach (LoggingEntry loggingEntry in _loggingList)
            {
                GUI.color = loggingEntry.TypeColor;
                GUILayout.Label(loggingEntry.GetLoggingString());
                // Resets the colour after each entry so later controls are not tinted by the last
                // log type.
                GUI.color = Color.white;
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginVertical("box", GUILayout.MinHeight(200));

        // The update and status-request buttons appear only while the player is reported as
        // connected.
        if (_watchdog.CheckPlayerIsConnected())
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Update Program"))
            {
                // A semicolon-separated list of directory names, passed unchanged to UpdateProg.
                string saveToTmpDirectories = "Beitrag_EventStart;Beitrag_EventEnd;Beitrag_Timetable;Beitrag_PictureVideoNews;Beitrag_Headline;Sendung_Vorlagen";
                _watchdog.UpdateProg("Templates",saveToTmpDirectories,0);
            }
            GUILayout.EndHorizontal();

            if (GUILayout.Button("Send Status Request"))
            {
                // Sends the RPC through this object's NetworkView to every peer and to this
                // instance as well.
                GetComponent<NetworkView>().RPC("RequestingPlayerStatusRPC", RPCMode.All);
            }
        }

        if (!_watchdog.CheckPlayerIsConnected())
        {
            if (GUILayout.Button("Start WELSANIAOctopusPlayer", GUILayout.Height(75)))
            {
                _watchdog.StartPlayerProcess();
            }
        }
        else
        {
            if (GUILayout.Button("Shutdown WELSANIAOctopusPlayer", GUILayout.Height(75)))
            {
                // Asks the player to shut down over the network first, and then calls
                // InitPlayerProcess on the Guard.
                GetComponent<NetworkView>().RPC("RequestingPlayerShutdownRPC", RPCMode.All);
                _watchdog.InitPlayerProcess();
            }

            if (GUILayout.Button("Kill WELSANIAOctopusPlayer", GUILayout.Height(75)))
            {
                // Does not kill yet; it only opens the confirmation dialog, which performs the
                // kill.
                _showKillRequestWindow = true;
            }
        }

        DrawDownloadBox();
        GUILayout.EndVertical();
    }

    void DrawCurrentProgramBox()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("Current Program");
        GUILayout.Space(5);

        if (_currentProgram != null)
        {
            GUILayout.Label("Programname: " + _currentProgram.GetProgrammName());
            GUILayout.Label("Starttime: " + _currentProgram.GetStartTime().ToString());
            GUILayout.Label("Endinglevel: " + _currentProgram.GetEndingLevel().ToString());
        }

        GUILayout.EndVertical();
    }

    void DrawCurrentWatchdogState()
    {
        GUILayout.Label("Watchdog State: " + Guard.State.ToString());
    }

    void DrawLifeRaySimulatorBox()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("Liferay Simulation");
        GUILayout.Label("WebserviceURL: " + _liferRayWebserviceURL);
        // One scroll view wraps every package row, so a long package list does not stretch the
        // header box.
        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
        foreach (LifeRayPackage liferayPackage in _lifeRayPackageList)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Type: " + liferayPackage.Type, GUILayout.Width(100));
            GUILayout.Label("Name; " + liferayPackage.Name, GUILayout.Width(100));
            if (GUILayout.Button("Download", GUILayout.Width(150)))
            {
                // Sends the stored webservice URL and the package's type, zip file name and
                // channel. The display name is used only for the label.
                LifeRaySimulator.Instance.DownloadPackage(_liferRayWebserviceURL, liferayPackage.Type, liferayPackage.ZipFilename, liferayPackage.Channel);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();
    }

    void DrawDownloadBox()
    {
        string downloadState = string.Empty;

        if (LifeRaySimulator.Instance != null)
        {
            // Dividing twice by 1024 turns bytes into megabytes, so 3,145,728 bytes shows as 3.
            string bytesReceived = (LifeRayInterface.Instance.BytesReceived / 1024 / 1024).ToString();
            string bytesToReceive = (LifeRayInterface.Instance.BytesToReceive / 1024 / 1024).ToString();
            string progressPercentage = LifeRayInterface.Instance.ProgressPercentage.ToString();

            downloadState = bytesReceived + " MB from " + bytesToReceive + " MB downloaded. Percentage: " + progressPercentage + "%";
        }

        // The flexible spaces push the progress label to the bottom right of the control box.
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label(downloadState);
        GUILayout.EndHorizontal();
    }

    void DoKillReqeustWindow(int windowID)
    {
        GUI.FocusWindow(windowID);
        GUI.BringWindowToFront(windowID);

        GUILayout.BeginVertical("box");
        GUILayout.Label("Are you sure that you whant to kill the WELSANIAOctopusPlayer?");
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Kill", GUILayout.Width(75)))
        {
            // Closes the dialog in the same click, so the next GUI pass draws only the main
            // window.
            _watchdog.KillPlayerProcess();
            _showKillRequestWindow = false;
        }
        GUILayout.Space(20);
        if (GUILayout.Button("Cancel", GUILayout.Width(75)))
        {
            _showKillRequestWindow = false;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    void DoCriticalErrorWindow(int windowID)
    {
        GUI.FocusWindow(windowID);
        GUI.BringWindowToFront(windowID);

        GUILayout.BeginVertical("box");
        GUILayout.Label(_criticalErrorMessage);
        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        if (GUILayout.Button("Shutdown Watchdog"))
        {
            // Passes the displayed message on to the Guard's quit routine.
            Guard.GetInstance().QuitApplication(_criticalErrorMessage);
        }
    }
    #endregion

    #region Functions

    /// <summary>
    /// Public entry point for other code. It stores the message before setting the flag so that the
    /// dialog has text to show when it is drawn.
    /// </summary>
    public void ShowCriticalErrorWindow(string message)
    {
        _criticalErrorMessage = message;
        _showCritivalErrorWindow = true;
    }

    /// <summary>
    /// Fills the two ref arguments in place. Entries are appended to the existing list, and the URL
    /// changes only when its element exists.
    /// </summary>
    private void LoadLifeRaySimulationDataFromConfig(ref string webserviceURL, ref List<LifeRayPackage> liferayPackageList)
    {
        string configFileName = Guard.ConfigPath + Guard.ConfigFile;

        XmlDocument xmlDocument = new XmlDocument();
        // With no resolver, the document does not fetch external resources such as DTDs while
        // loading.
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(configFileName);

        // The configuration/LifeRaySimulation section must exist; without it this returns null and
        // the next SelectSingleNode call throws.
        XmlNode xmlLifeRaySimulationNode = xmlDocument.SelectSingleNode("configuration/LifeRaySimulation");

        XmlNode webserviceURLNode = xmlLifeRaySimulationNode.SelectSingleNode("WebserviceURL");
        if (webserviceURLNode != null)
        {
            webserviceURL = webserviceURLNode.InnerText;
        }

        // Each Package element gives its type, channel and name as attributes, and its zip file
        // name as the element text.
        XmlNodeList packageList = xmlLifeRaySimulationNode.SelectNodes("Package");
        foreach (XmlNode mediaNode in packageList)
        {
            string type = string.Empty;
            string channel = string.Empty;
            string name = string.Empty;
            string zipFilename = string.Empty;

            if (mediaNode.Attributes["type"] != null)
            {
                type = mediaNode.Attributes["type"].InnerText;
            }
            if (mediaNode.Attributes["channel"] != null)
            {
                channel = mediaNode.Attributes["channel"].InnerText;
            }
            if (mediaNode.Attributes["name"] != null)
            {
                name = mediaNode.Attributes["name"].InnerText;
            }

            zipFilename = mediaNode.InnerText;

            // A package missing any of the four values is skipped without any message. For
            // example, a Package with no channel attribute never appears in the list.
            if (!string.IsNullOrEmpty(type) &&
                !string.IsNullOrEmpty(channel) &&
                !string.IsNullOrEmpty(name) &&
                !string.IsNullOrEmpty(zipFilename))
            {
                liferayPackageList.Add(new LifeRayPackage(type, channel, name, zipFilename));
            }
        }
    }
    #endregion
}
