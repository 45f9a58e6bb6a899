using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Watchdog.Controller.Command;
using Watchdog.Interfaces;
using UnityEngine.Diagnostics;

/// <summary>
/// this class is used to communicate with the player via the DCSI or WDC
/// </summary>
public class WatchdogController : MonoBehaviour, IController, ISubscriber<PlayerErrorMessage>, ISubscriber<CommunicationEventMessage>, ISubscriber<PlayerStatusChangedMessage>
{
    /// <summary>
    /// Network interface to communicate with DCSI or WDC
    /// </summary>
    private NetworkInterface _networkInterface;

    /// <summary>
    /// the player base
    /// </summary>
    private PlayerBase _playerBase;

    /// <summary>
    /// On start this adds its own NetworkInterface component before fetching it, so the lookup
    /// below finds the one just added. Connection failures are only logged, so the subscriptions
    /// and command resets still run when the server is unreachable.
    /// </summary>
    private void Start()
    {
        AddNetworkInterace();

        _playerBase = this.GetComponent<PlayerBase>();
        _networkInterface = this.GetComponent<NetworkInterface>();

        try
        {
            // If connecting throws, the player keeps running without a link. Later sends through
            // the interface then depend on how it behaves while disconnected.
            _networkInterface.ConnectToServer();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message + ex.StackTrace);
        }

        EventAggregator.Instance.Subscribe<PlayerErrorMessage>(this);
        EventAggregator.Instance.Subscribe<CommunicationEventMessage>(this);
        EventAggregator.Instance.Subscribe<PlayerStatusChangedMessage>(this);

        // Both pending commands are cleared at startup so that no execution level is armed before
        // any scene reports one.
        CommandStopPlayer.Instance.ResetCommand();
        CommandInterruptPlayer.Instance.ResetCommand();
    }

    /// <summary>
    /// sets the external path
    /// </summary>
    /// <param name="externalPath">the path, we should insert the visualsDataset.xml</param>
    public void SetExternalPath(string externalPath)
    {
        _playerBase.SetExternalPath(externalPath);
    }

    /// <summary>
    /// can be used to set the playlist file name (e.g InvasiveCatalog00225.xml)
    /// </summary>
    ///  <param name="playlist">any kind of playlist (playlist names are unique)</param>
    public void SetPlaylist(string playlist)
    {
        _playerBase.SetPlaylist(playlist);
    }

    /// <summary>
    /// updates the scenes of the player
    /// </summary>
    /// <param name="sceneList">list of scene names</param>
    public void UpdateScenes(IList<string> sceneList)
    {
        _playerBase.UpdateScenes(sceneList);
    }

    /// <summary>
    /// starts playing the player
    /// </summary>
    public void Play()
    {
        _playerBase.Play();
    }

    /// <summary>
    /// WDC combined start playback with playlist and path
    /// </summary>
    /// <param name="programName">name of the player</param>
    /// <param name="externalPath">path to the external path where to find the visualsDataset.xml file</param>
    /// <seealso cref="SetExternalPath"/>
    public void Play(string programName, string externalPath)
    {
        SetPlaylist(programName);
        SetExternalPath(externalPath);
        Play();
    }

    /// <summary>
    /// pauses the playback of the player
    /// </summary>
    public void Pause()
    {
        _playerBase.Pause();
    }

    /// <summary>
    /// stops the playback of the player
    /// </summary>
    public void Stop()
    {
        _playerBase.Stop();

    }

    /// <summary>
    /// Zero means stop now, and a nonzero argument arms a stop that runs when a scene of that level
    /// is checked. When the player is already stopped, any argument is forced to zero, so the stop
    /// runs at once instead of waiting for a level that may never come.
    /// </summary>
    public void Stop(int stoppingArgument)
    {

        if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.STOPPED)
        {
            stoppingArgument = 0;
        }
        if (stoppingArgument == 0)
        {
            // Schedule stop delayed until loading is finishing
            if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
            {
                // A stop during loading is deferred until loading ends. Stopping mid-load would
                // interrupt the load.
                StartCoroutine(CoStopDelayed());
    
            }
            // otherwise stop instantly
            else
            {
                Stop();

                CommandStopPlayer.Instance.ResetCommand();
            }
        }
        else
        {
                                        
            CommandStopPlayer.Instance.SetCommand(stoppingArgument);
        }
    }



    /// <summary>
    /// This waits out the LOADING state, then one more end of frame, before stopping. The pending
    /// stop command is cleared afterwards so it cannot fire a second time.
    /// </summary>
    private IEnumerator CoStopDelayed()
    {
        while (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        Stop();

        CommandStopPlayer.Instance.ResetCommand();
    }

    /// <summary>
    /// sets the player idle
    /// </summary>
    public void Interrupt()
    {
        _playerBase.SetIdle();
    }

    /// <summary>
    /// Interrupts the current automation by setting an interrupt command
    /// </summary>
    /// <param name="interruptingArgument">an optional argument, on when should be interrupted</param>
    public void Interrupt(int interruptingArgument)
    {
        // Zero sets the player idle at once and clears any pending interrupt. Any other value is
        // stored as the level at which CheckInterruptCommand will fire.
        if (interruptingArgument == 0)
        {
            Interrupt();

            CommandInterruptPlayer.Instance.ResetCommand();
        }
        else
        {
            CommandInterruptPlayer.Instance.SetCommand(interruptingArgument);
        }
    }

    /// <summary>
    /// resumes the playback of the player
    /// </summary>
    public void Resume()
    {
        _playerBase.Resume();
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

    /// <summary>
    /// Used for on-the-fly programm switching
    /// </summary>
    /// <param name="programmName">name of the player</param>
    /// <param name="externalPath">path to the external path where to find the visualsDataset.xml file</param>
    public void SwitchProgrammWDC(string programmName, string externalPath)
    {
        Debug.Log(externalPath);
        Debug.Log(programmName);
        // A switch that arrives while loading is deferred, for the same reason as a deferred stop.
        // Otherwise the new program starts immediately, and both pending commands are cleared so a
        // command armed for the old program cannot fire in the new one.
        if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            Debug.Log("Delayed");
            StartCoroutine(SwitchProgramDelayed(programmName, externalPath));
        }
        else
        {
            Debug.Log("Instant");
            Play(programmName, externalPath);
            CommandStopPlayer.Instance.ResetCommand();
            CommandInterruptPlayer.Instance.ResetCommand();
        }
    }

    /// <summary>
    /// updates the scenes by a semicolon separated list
    /// </summary>
    /// <param name="updateList">semicolon separated scene names</param>
    public void UpdateProgrammWDC(string updateList)
    {
        // Empty entries from repeated or trailing semicolons are passed on as empty scene names.
        // For example, "a;;b" gives three entries.
        string[] separatedList = updateList.Split(';');

        List<string> updatedList = new List<string>();
        foreach (string entry in separatedList)
        {
            updatedList.Add(entry);
        }

        UpdateScenes(updatedList);
    }

    private void AddNetworkInterace()
    {
        this.gameObject.AddComponent<NetworkInterface>();
    }

    /// <summary>
    /// This is meant to be called per scene. It fires only when the scene level equals the stored
    /// level exactly. The command is reset before stopping so it runs once, and iTween.Stop halts
    /// all running tweens as well.
    /// </summary>
    public void CheckStoppingCommand(IScene scene)
    {
        if (IsExecutionLevelReached(CommandStopPlayer.Instance, scene))
        {
            CommandStopPlayer.Instance.ResetCommand();
            Stop();
            iTween.Stop();
        }
    }

    /// <summary>
    /// Like CheckStoppingCommand, this fires once when the levels match exactly, then the command
    /// is cleared.
    /// </summary>
    public void CheckInterruptCommand(IScene scene)
    {
        if (IsExecutionLevelReached(CommandInterruptPlayer.Instance, scene))
        {
            CommandInterruptPlayer.Instance.ResetCommand();
            Interrupt();
        }
    }

    private bool IsExecutionLevelReached(WatchdogCommand command, IScene scene)
    {
        bool isReached = false;

        if (command.GetExecutionLevel() == scene.Level)
        {
            isReached = true;
        }
        return isReached;
    }

    /// <summary>
    /// handles a PlayerErrorMessage will inform DCSI via Network-interface
    /// </summary>
    /// <param name="message">error message with a type and a description</param>
    public void HandleMessage(PlayerErrorMessage message)
    {
        _networkInterface.SendErrorMessage(message);
    }

    /// <summary>
    /// handles a CommunicationEventMessage
    /// </summary>
    /// <param name="message">communication message</param>
    public void HandleMessage(CommunicationEventMessage message)
    {

    }

    /// <summary>
    /// handles PlayerStatusChangedMessage, will inform DCSI via Network-interface
    /// </summary>
    /// <param name="message">message to compute the new player state</param>
    public void HandleMessage(PlayerStatusChangedMessage message)
    {
        _networkInterface.Client_SendPlayerStatus(message.OldPlayerState.ToString(), message.NewPlayerState.ToString());
    }

    /// <summary>
    /// sets volume mute on or off
    /// </summary>
    /// <param name="mute">on->true or off->false</param>
    public void Setmute(bool mute)
    {
        WinVolumeControl.SetMute(mute);
    }

    /// <summary>
    /// sets the master volume of the system
    /// </summary>
    /// <param name="volume">integer between 0 and 100</param>
    public void SetVolume(int volume)
    {
        WinVolumeControl.SetVolume(volume);
    }

    /// <summary>
    /// returns the master volume of the system
    /// </summary>
    /// <returns>0 to 100 the volume</returns>
    public int GetVolume()
    {
        return WinVolumeControl.GetVolume();
    }

    /// <summary>
    /// Returns the values for semicolon separated variable names
    /// </summary>
    /// <param name="variableNames">Names of Variables, separated by semicolon</param>
    /// <returns>Values of Variables, separated by semicolon</returns>
    public string GetVariableValues(string variableNames)
    {
        // Values are joined in request order with ';' so the caller can split them back by
        // position. For example, "a;b" gives "va;vb". A value that itself contains ';' would shift
        // the positions.
        string[] separatedList = variableNames.Split(';');

        string result = string.Empty;

        for (int i = 0; i < separatedList.Length; i++)
        {
            string value = VariableDatabase.getInstance.GetValue<string>(separatedList[i]);

            if (i == 0)
            {
                result = value;
            }

            else
            {
                result += ";" + value;
            }
            

        }
        
        return result;
    }

    /// <summary>
    /// Sets the Value of an Variable by the name of the variable
    /// </summary>
    /// <param name="variableName">name of Variable</param>
    /// <param name="variableValue">value of Variable</param>
    public void SetVariable(string variableName, string variableValue)
    {
        VariableDatabase.getInstance.SetValue(variableName, variableValue);
    }

    /// <summary>
    /// Generates a CommunicationEvent by the CommunicationEventChain XML-File
    /// </summary>
    /// <param name="cmdString">Command String from CommunicationEventChain in XML format</param>
    public void PublishCommunicationEvent(string cmdString)
    {
        // The first field is the command name and the remaining fields are its arguments. For
        // example, "Go;1;2" gives name "Go" and arguments ["1","2"]. A string without ';'
        // publishes the name with no argument list.
        string[] splittedCmdString = cmdString.Split(new char[] { ';' });

        
        string commandName = splittedCmdString[0];

        if (splittedCmdString.Length > 1)
        {

            List<string> commandArguments = new List<string>();

            for (int i = 1; i < splittedCmdString.Length; i++)
            {
                commandArguments.Add(splittedCmdString[i]);
            }



            EventAggregator.Instance.Publish(new CommunicationEventMessage(commandName, commandArguments));
        }
        
        else
        {
            EventAggregator.Instance.Publish(new CommunicationEventMessage(commandName));
        }



        Debug.Log(cmdString);



    }

    /// <summary>
    /// Coroutine to switch the programm externally from WDC
    /// </summary>
    /// <param name="programName">name of program</param>
    /// <param name="externalPath">path to external folder</param>
    /// <returns></returns>
    private IEnumerator SwitchProgramDelayed(string programName, string externalPath)
    {
        // This waits for loading to end, stops, and then waits until the state is actually STOPPED
        // before playing. Starting the new program while the old one is still stopping could
        // overlap the two.
        while(PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.LOADING)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        Stop();

        while (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.STOPPED)
        {
            yield return null;
        }

        // One extra frame passes between the STOPPED state and Play.
        yield return new WaitForEndOfFrame();

        Play(programName, externalPath);
        CommandStopPlayer.Instance.ResetCommand();
        CommandInterruptPlayer.Instance.ResetCommand();
    }
}
