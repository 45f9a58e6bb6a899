/*
 * Draws a debug panel that drives the PlayerBase component on the same GameObject. Start builds
 * three fixed lists of scene names and fetches PlayerBase, and OnGUI relies on both. While
 * PlayerBase reports IsLoaded, the panel offers stop, scene-update and single-scene buttons.
 * Otherwise it offers preset and typed playlist names, each set on PlayerBase and then played.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugController : MonoBehaviour, IController
{
    /// <summary>
    /// Taken from the same GameObject in Start; every player call in this class goes through it.
    /// </summary>
    PlayerBase _playerBase;
    List<string> _sceneNames;
    List<string> _programTemplatesSceneNameList;
    List<string> _programTouchSceneNameList;

    /// <summary>
    /// Holds the text field's contents between OnGUI calls, because immediate-mode GUI keeps no
    /// state of its own; if played unchanged, this prompt text is sent as the playlist name.
    /// </summary>
    string sceneToLoad = "Type scenename here";


    private void Start()
    {
        // Each list is built once here, so every press of an update button hands PlayerBase the
        // same list instance.
        _sceneNames = Initialize_SceneNamesList();
        _programTemplatesSceneNameList = Initialize_ProgramTemplatesSceneNameList();
        _programTouchSceneNameList = Initialize_ProgramTouchSceneNameList();

        _playerBase = GetComponent<PlayerBase>();
    }


    private List<string> Initialize_SceneNamesList()
    {
        return new List<string>
        {
            "Programm_ValviviaTV",
            "Sendung_Vorlagen",
            "Beitrag_Timetable",
            "Beitrag_Video",
        };
    }

    private List<string> Initialize_ProgramTemplatesSceneNameList()
    {
        return new List<string>
        {
            "Programm_ValviviaTV",
            "Sendung_Vorlagen",
            "Beitrag_EventEnd",
            "Beitrag_EventStart",
            "Beitrag_PictureVideoTextEvents",
            "Beitrag_PictureVideoTextNews",
            "Beitrag_PictureVideoTextPromotion",
            "Beitrag_PictureVideoTextPromotionHigh",
            "Beitrag_Slideshow",
            "Beitrag_Timetable",
            "Beitrag_Video",
        };
    }

    private List<string> Initialize_ProgramTouchSceneNameList()
    {
        return new List<string>
        {
            "Programm_Touch",
            "Sendung_Login",
            "Sendung_Options01",
            "Beitrag_Control_Blu-ray_Player",
            "Beitrag_Control_Display",
            "Beitrag_Control_Domkamera",
            "Beitrag_Control_DomkameraSB",
            "Beitrag_Control_Gebaeudeszenarien",
            "Beitrag_Control_Lichtzone",
            "Beitrag_Control_Multidisplay",
            "Beitrag_Control_PC",
            "Beitrag_Control_Rollo",
            "Beitrag_Control_RolloSB",
            "Beitrag_Control_Sounddusche",
            "Beitrag_Control_Soundsteuerung",
            "Beitrag_Control_Stromschiene_1",
            "Beitrag_Control_Stromschiene_3",
            "Beitrag_Control_TV-Receiver",
            "Beitrag_Control_Vortrag",
            "Beitrag_Master",
            "Beitrag_Navigation",
            "Beitrag_QRCode",
            "Beitrag_Raum",
            "Beitrag_Raum1",
            "Beitrag_Raum2",
            "Beitrag_Raum3",
            "Beitrag_Slideshow",
            "Beitrag_SmallPanel",
        };
    }


    public void OnGUI()
    {
        GUILayout.BeginHorizontal();
        // The state text and the two command labels share one horizontal row; each command label
        // appears only while its singleton reports active.
        GUILayout.Label(PlayerStatus.GetPlayerState().ToString());
        if (Watchdog.Controller.Command.CommandInterruptPlayer.Instance.GetIsActive())
        {
            GUILayout.Label("CommandInterruptPlayer is active");
        }

        if (Watchdog.Controller.Command.CommandStopPlayer.Instance.GetIsActive())
        {
            GUILayout.Label("CommandStopPlayer is active.");
        }
        GUILayout.EndHorizontal();
        
        // IsLoaded selects between two button sets: controls for a loaded player, or playlist
        // choices for an unloaded one.
        if (_playerBase.IsLoaded)
        {
            if (GUILayout.Button("Stop"))
            {
                Stop();
            }

            if (GUILayout.Button("UpdateProgramm"))
            {
                _playerBase.UpdateScenes(_sceneNames);
            }

            if (GUILayout.Button("Update Touch Program"))
            {
                _playerBase.UpdateScenes(_programTouchSceneNameList);
            }

            if (GUILayout.Button("Update Templates Program"))
            {
                _playerBase.UpdateScenes(_programTemplatesSceneNameList);
            }

            if (GUILayout.Button("testi"))
            {
                // StartScene yields an enumerator, so it runs as a coroutine owned by this
                // component; destroying the component or deactivating its GameObject ends it.
                StartCoroutine(_playerBase.StartScene("Beitrag_QRCode"));
            }
        }
        else
        {
            if(GUILayout.Button("ValviviaTV"))
            {
                // Each preset button calls SetPlaylist before Play, so Play starts the playlist
                // just chosen.
                SetPlaylist("Programm_ValviviaTV");
                Play();
            }

            if(GUILayout.Button("News"))
            {
                SetPlaylist("Sendung_News");
                Play();
            }

            if(GUILayout.Button("Text2"))
            {
                SetPlaylist("Beitrag_Text2");
                Play();
            }

            if(GUILayout.Button("Video1"))
            {
                SetPlaylist("Beitrag_Video1");
                Play();
            }

            GUILayout.BeginHorizontal();
            // TextField returns the edited text on every GUI pass; storing it back into
            // sceneToLoad is what keeps the typed characters.
            sceneToLoad = GUILayout.TextField(sceneToLoad);
            if (GUILayout.Button("Play typed scene"))
            {
                SetPlaylist(sceneToLoad);
                Play();
            }
            GUILayout.EndHorizontal();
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

	/// <summary>
	/// Pause, Resume, Load, Unload and Reload have empty bodies, so calling them through this
	/// controller has no effect.
	/// </summary>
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
}
