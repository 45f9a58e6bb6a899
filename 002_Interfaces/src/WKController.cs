/*
 * Offers the subdirectory names of the configured external path as playlists and draws a GUI that
 * drives the PlayerBase on the same GameObject. Start hooks Unity's log event, so each log message
 * is added to a text shown behind a toggle. While playing, the GUI offers stop and scene updates.
 * In any other state except loading, it offers the configured root playlist and one button per
 * directory, each set and then played.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// WKController.
/// </summary>
public class WKController : MonoBehaviour, IController
{
    #region Attributes
    PlayerBase _playerBase;

    /// <summary>
    /// Holds directory names, not file paths; the same list is passed whole by Update All.
    /// </summary>
    private List<string> _allXMLFilesInExternal;

    private string _configPlaylist;

    private string _log;

    private bool toggleErrors;

    private Vector2 scrollViewVector = Vector2.zero;

    #endregion

    #region Base Methods


    private void Start()
    {
        // Subscribed first, so messages logged later in Start are captured too.
        Application.logMessageReceived += HandleLog;

        _allXMLFilesInExternal = new List<string>();
        DirectoryInfo dir = new DirectoryInfo( ConfigManager.Instance.GetExternalPath() );

        foreach( var d in dir.GetDirectories() )
        {
            // Skips only the exact name .svn; every other subdirectory becomes a button.
            if (d.Name != ".svn")
            {
                _allXMLFilesInExternal.Add(d.Name);
            }
        }
          
        _playerBase = GetComponent<PlayerBase>();
        _configPlaylist = ConfigManager.Instance.GetString("rootPlaylist");
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    { 
        // Each entry is the log type, a newline, the message and a blank line.
        _log += type.ToString();
        _log = _log + "\n" + logString + "\n\n" ;
    }

    #endregion

    #region Public Methods

    #region Implemented IController

    public void OnGUI()
    {       
        GUILayout.Label(PlayerStatus.GetPlayerState().ToString());

        // _log stays null until the first message arrives, so the toggle is hidden until then.
        if(_log != null)
        {
            toggleErrors = GUILayout.Toggle(toggleErrors, "ShowErrors");
            if(toggleErrors)
            {
                GUILayout.TextArea(_log);
            }
        }

        if(PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PLAYING)
        {
            if(GUILayout.Button("Stop"))
            {
                Stop();
            }

            if(GUILayout.Button("Update Current"))
            {
                List<string> tempList = new List<string>();
                IScene s = _playerBase.GetActiveScene();
                // Wraps the active scene's name in a one-item list, so UpdateScenes receives only
                // that scene.
                tempList.Add(s.Name);
                _playerBase.UpdateScenes(tempList);
            }

            if(GUILayout.Button("Update All"))
            {
                _playerBase.UpdateScenes(_allXMLFilesInExternal);
            }
        }
        else if(PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.LOADING)
        {
            if(GUILayout.Button("PLAY config.xml Settings"))
            {
                _playerBase.SetPlaylist(_configPlaylist);
                Play();
            }

            // The scroll view is sized to half the screen in each direction, and scrollViewVector
            // keeps its position between frames.
            scrollViewVector = GUILayout.BeginScrollView(scrollViewVector, GUILayout.Width(Screen.width/2), GUILayout.Height(Screen.height/2));
            foreach(string s in _allXMLFilesInExternal)
            {
                if(GUILayout.Button(s))
                {
                    SetPlaylist(s);
                    Play();
                }
            }
            GUILayout.EndScrollView();
        }
    }

    public void SetExternalPath(string externalPath)
    {
        _playerBase.SetExternalPath(externalPath);
    }

    public void SetPlaylist(string playlist)
    {
        _playerBase.SetPlaylist(playlist);
    }

	public void Play()
	{
        _playerBase.Play();
	}

	public void Stop()
	{
        _playerBase.Stop();
	}

	public void Pause()
	{
	}

	public void Resume()
	{
	}

	public void Load()
	{
	}

	public void Unload()
	{
	}

	public void Reload()
	{
	}
    #endregion
    #endregion
}
