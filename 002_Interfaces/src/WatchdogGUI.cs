/*
 * Runs the operator window for the watchdog with Unity's immediate-mode GUI. Start finds the Guard
 * component and sizes the windows, FixedUpdate copies the log list and current program into
 * fields, and OnGUI draws from those copies. The main window lets the operator start the player,
 * shut it down or kill it. The kill confirmation and critical error dialogs are layered on top
 * while their flags are set. The debug console has the same layout, plus a simulated download box
 * and update and status buttons.
 */
using System.Collections.Generic;




using UnityEngine;

using Watchdog;
using Watchdog.Audio;
using Watchdog.Video;
using Watchdog.Template;
using Watchdog.MediaList;
using Watchdog.Interfaces;

using Watchdog.Rendering;

public class WatchdogGUI : MonoBehaviour
{
	#region Members

    /// <summary>
    /// Set in Start, so it is null until the component has started.
    /// </summary>
    private static WatchdogGUI _instance = null;
    public static WatchdogGUI Instance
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
    /// Set only by ShowCriticalErrorWindow and never cleared here, so the error dialog stays open
    /// until the application quits.
    /// </summary>
    private bool _showCritivalErrorWindow;
    private string _criticalErrorMessage;

    private Rect _KillRequestWindowRect;
    private bool _showKillRequestWindow;

    private List<LoggingEntry> _loggingList;
    private TimeTableEntry _currentProgram;
	#endregion

	#region Unity Functions

    /// <summary>
    /// Window rectangles are computed once from the screen size here, so later resolution changes
    /// do not move them.
    /// </summary>
    void Start()
    {
        _instance = this;
        _watchdog = GetComponent<Guard>();

        _watchdogWindowRect = new Rect(5, 5, Screen.width - 10, Screen.height - 10);
        _KillRequestWindowRect = new Rect((Screen.width / 2) - 200, (Screen.height / 2) - 100, 400, 200);
        _criticalErrorWindowRect = new Rect((Screen.width / 2) - 200, (Screen.height / 2) - 100, 400, 200);

        this._showKillRequestWindow = false;
        this._showCritivalErrorWindow = false;
        _loggingList = new List<LoggingEntry>();
    }

    /// <summary>
    /// Refreshes the snapshots at the fixed-step rate, so OnGUI only reads fields.
    /// </summary>
    void FixedUpdate()
    {
        _loggingList = LoggingHandler.GetLoggingList();
        _currentProgram = global::Watchdog.Commands.CommandManager.CurrentProgram;
    }

    void OnGUI()
    {
        // Uses fixed IDs 0, 1 and 2. The dialogs are drawn after the main window so they appear
        // over it.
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
        // Gives focus to the main window only when no dialog is open, so an open dialog keeps
        // input focus.
        if (!_showKillRequestWindow && !_showCritivalErrorWindow)
        {
            GUI.FocusWindow(windowID);
            GUI.BringWindowToFront(windowID);
        }
        GUILayout.BeginHorizontal("box");
        DrawCurrentProgramBox();
        DrawCurrentWatchdogState();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginVertical("box");
        // The scroll position is kept on LoggingHandler instead of in a field here.
        LoggingHandler.LoggingScrollViewPosition = GUILayout.BeginScrollView(LoggingHandler.LoggingScrollViewPosition, false, true);
        if (_loggingList.Count != 0)
        {
            foreach (LoggingEntry loggingEntry in _loggingList)
            {
                GUI.color = loggingEntry.TypeColor;
                GUILayout.Label(loggingEntry.GetLoggingString());
                // Resets the tint after each log line so following controls draw white.
                GUI.color = Color.white;
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.BeginVertical("box", GUILayout.Height(180));
        // With no player connected, only the start button is shown; the shutdown and kill buttons
        // need a connection.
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
                // Sends the shutdown request to all peers and to itself before calling
                // InitPlayerProcess on the Guard.
                GetComponent<NetworkView>().RPC("RequestingPlayerShutdownRPC", RPCMode.All);
                _watchdog.InitPlayerProcess();
            }

            if (GUILayout.Button("Kill WELSANIAOctopusPlayer", GUILayout.Height(75)))
            {
                // Only opens the confirmation dialog; the kill itself happens in
                // DoKillReqeustWindow.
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

    void DrawDownloadBox()
    {
        string downloadState = string.Empty;

        if (LifeRayInterface.Instance != null)
        {
            // Converts byte counts to megabytes by dividing by 1024 twice; 5,242,880 bytes shows
            // as 5.
            string bytesReceived = (LifeRayInterface.Instance.BytesReceived / 1024 / 1024).ToString();
            string bytesToReceive = (LifeRayInterface.Instance.BytesToReceive / 1024 / 1024).ToString();
            string progressPercentage = LifeRayInterface.Instance.ProgressPercentage.ToString();

            downloadState = bytesReceived + " MB from " + bytesToReceive + " MB downloaded. Percentage: " + progressPercentage + "%";
        }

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
            // Calls the kill and closes the dialog in the same click.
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
            // Hands the error text to the Guard's quit routine.
            Guard.GetInstance().QuitApplication(_criticalErrorMessage);
        }
    }
	#endregion

	#region Funtions

    /// <summary>
    /// Callable from other code to show a fatal message. The message is stored before the flag is
    /// raised.
    /// </summary>
    public void ShowCriticalErrorWindow(string message)
    {
        _criticalErrorMessage = message;
        _showCritivalErrorWindow = true;
    }
	
	#endregion
}
