using Networking.PCP;
using Networking.PCP.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// CommandExternalPlayer represents the command object for the different PlayerCommand commands.
/// </summary>
public class CommandExternalPlayer : Command
{
    /// <summary>
    /// Status to give feedback of connection status during usage.
    /// </summary>
    protected enum Status { None, Connecting, Communicating, Finished, Error };
    /// <summary>
    /// Current status of the command.
    /// </summary>
    protected Status _Status;
    /// <summary>
    /// PlayerCommunicationInterface as tool to create one or more connections to execute the command.
    /// </summary>
    private PlayerCommunicationInterface _playerCommunication;
    /// <summary>
    /// The establish connection callback.
    /// </summary>
    private AsyncCallback _establishConnectionCallback;
    /// <summary>
    /// The send message callback.
    /// </summary>
    private AsyncCallback _sendMessageCallback;
    /// <summary>
    /// The receive message callback.
    /// </summary>
    private AsyncCallback _receiveMessageCallback;
    /// <summary>
    /// Hostname of the recipient of the command. This can be the computer's hostname or an IP-Adress as string.
    /// </summary>
    protected string _Hostname;
    /// <summary>
    /// Port to connect to on the recipient.
    /// </summary>
    protected int _Port;
    /// <summary>
    /// ID of the player the command should be executed on.
    /// </summary>
    protected string _PlayerID;
    /// <summary>
    /// If PlayerID is a variable this indicates that it is a variable in the command 
    /// </summary>
    protected bool _playerIDAsVar;
    /// <summary>
    /// Command the player should execute.
    /// </summary>
    protected string _Command;
    /// <summary>
    /// List with all concerning parameters of the command.
    /// </summary>
    protected Dictionary<string, ParameterStruct> _ParameterList;
    /// <summary>
    /// NetworkMessage which is send via Network-Connection.
    /// </summary>
    private NetworkMessage _networkMessage;
    /// <summary>
    /// If the command is currently active.
    /// </summary>
    private bool _enabled;
    /// <summary>
    /// If the hostname was set via the XML-command.
    /// </summary>
    private bool _useHostnameFromXml;
    /// <summary>
    /// If an error window should be shown in the case of an error.
    /// </summary>
    private bool _suppressErrorWindow;
    /// <summary>
    /// The get current presentation callback method.
    /// </summary>
    private GetCurrentPresentationCallbackMethod _getCurrentPresentationCallbackMethod;
    /// <summary>
    /// The network message list.
    /// </summary>
    private List<NetworkMessage> _networkMessageList;
    /// <summary>
    /// Initializes the specified CommandExternalPlayer for communication with the PlayerCommand-Terminal through the given parameters.
    /// </summary>
    /// <param name="scene">Scene the command is referring to.</param>
    /// <param name="callbackMethod">Method called when the current presentation was received.</param>
    /// <param name="command">Command which should be executed on the external device.</param>
    /// <param name="playerID">ID of the Player.</param>
    /// <param name="hostname">Hostname of the PlayerCommandTerminal, can be null if the hostname should be determind via the ClientDabase.</param>
    /// <param name="playerIDisVar">If the player id is a variable</param>
    /// <param name="parameters">KeyValue</param>
    public void Init(IScene scene, GetCurrentPresentationCallbackMethod callbackMethod, string command, string playerID, string hostname = "", bool playerIDisVar = false, params KeyValuePair<string, ParameterStruct>[] parameters)
    {
        // This overload is used from code rather than XML. Parameters are validated the same way,
        // and the message is built once here in addition to being rebuilt in ExecuteCommand.
        ReferingScene = scene;
        _getCurrentPresentationCallbackMethod = callbackMethod;

        _Status = Status.None;
        _Command = command;
        _PlayerID = playerID;
        _playerIDAsVar = playerIDisVar;

        // An explicit hostname wins. Otherwise it is looked up from the player id, and for
        // variable ids the variable's current value is used.
        if (!string.IsNullOrEmpty(hostname))
        {
            _Hostname = hostname;
            _useHostnameFromXml = true;
        }
        else
        {
            if (_playerIDAsVar)
            {
                DetermineHostnameFromPlayerID(VariableDatabase.getInstance.GetValue<string>(_PlayerID));
            }
            else
            {
                DetermineHostnameFromPlayerID(_PlayerID);
            }
            _useHostnameFromXml = false;
        }

        _establishConnectionCallback = EstablishConnectionCallback;
        _sendMessageCallback = SendMessageCallback;
        _receiveMessageCallback = ReceiveMessageCallback;

        // The port comes from the config when "PlayerCommunicationPort" is set, and falls back to
        // 27015 otherwise.
        if (ConfigManager.Instance.HasProperty("PlayerCommunicationPort"))
        {
            _Port = ConfigManager.Instance.GetInt("PlayerCommunicationPort");
        }
        else
        {
            _Port = 27015;
        }

        // Commands created from code never show an error window; failures are only logged.
        _suppressErrorWindow = true;

        _networkMessageList = new List<NetworkMessage>();

        _ParameterList = new Dictionary<string, ParameterStruct>();
        // A duplicate key makes Dictionary.Add throw before validation.
        foreach (KeyValuePair<string, ParameterStruct> kvp in parameters)
        {
            _ParameterList.Add(kvp.Key, kvp.Value);
        }

        // Validation runs before the message is built, so a wrong name or parameter set throws a
        // CommandParsingException and no message is created.
        HandleCommandSpecificParsing(_Command);

        _networkMessage = DetermineExternalPlayerCommand(command);
    }

    /// <summary>
    /// Initializes the CommandExternalPlayer for communication with the PlayerCommand-Terminal.
    /// </summary>
    /// <param name="commandNode">The node to parse the commands from.</param>
    public override void Init(XMLNode commandNode)
    {
        // The callbacks are cached as delegates once, so the same instances are passed to every
        // Begin call.
        base.Init(commandNode);

        _Status = Status.None;

        _establishConnectionCallback = EstablishConnectionCallback;
        _sendMessageCallback = SendMessageCallback;
        _receiveMessageCallback = ReceiveMessageCallback;

        _networkMessageList = new List<NetworkMessage>();
        _playerCommunication = new PlayerCommunicationInterface();

        Initialize(commandNode);
    }

    /// <summary>
    /// Initializes the CommandExternalPlayer for communication with the external device defined in the CommandExternalPlayer command.
    /// </summary>
    /// <param name="command">The CommandExternalPlayer.</param>
    public override void Init(Command command)
    {
        base.Init(command);
        // The cast throws if a different Command type is passed. The parameter dictionary is
        // shared with the source command, not copied.
        CommandExternalPlayer commandExternalPlayerVar = (CommandExternalPlayer)command;

        // Each copy gets its own interface and message list, so copies do not share connection
        // state.
        _playerCommunication = new PlayerCommunicationInterface();
        _establishConnectionCallback = EstablishConnectionCallback;
        _sendMessageCallback = SendMessageCallback;
        _receiveMessageCallback = ReceiveMessageCallback;

        _networkMessageList = new List<NetworkMessage>();

        _Status = commandExternalPlayerVar._Status;

        _Hostname = commandExternalPlayerVar._Hostname;
        _useHostnameFromXml = commandExternalPlayerVar._useHostnameFromXml;
        _suppressErrorWindow = commandExternalPlayerVar._suppressErrorWindow;
        _Port = commandExternalPlayerVar._Port;
        _PlayerID = commandExternalPlayerVar._PlayerID;
        _playerIDAsVar = commandExternalPlayerVar._playerIDAsVar;
        _Command = commandExternalPlayerVar._Command;
        _ParameterList = commandExternalPlayerVar._ParameterList;
    }

    /// <summary>
    /// Gets called whenever the Command is enabled. Finishes the command once the communication is finished.
    /// </summary>
    public override void Update()
    {
        // Network callbacks run off the main thread and only set the status. FinishCommand is
        // called here, on the main thread, once Finished is seen.
        if (_Status.Equals(Status.Finished))
        {
            FinishCommand();
        }
        // Queued commands are started from here, one at a time.
        CommandExternalPlayerQueue.Instance.HandleQueue();
    }

    /// <summary>
    /// On disable of the command object to enable instand execution of the Command again.
    /// </summary>
    private void OnDisable()
    {
        _enabled = false;
        // A command still in None never reached the queue or a connection, so there is nothing to
        // undo. Any other state means it was queued or connected: it is finished unless Update
        // finished it already, the Finished event is published, and its queue entry is removed so
        // the next command can run.
        if (!_Status.Equals(Status.None))
        {
            if (!IsFinished)
            {
                FinishCommand();
            }

            EventAggregator.Instance.Publish(new PlayerCommunicationMessage(PlayerCommunicationMessage.Status.Finished, ReferingScene));

            CommandExternalPlayerQueue.Instance.RemoveCommandFromQueue();

            Debug.Log("(OnDisable) Removing Command => commandname: " + CommandName + " / status: " + _Status);

            // The status is reset to None so that a later OnDisable or Update does not finish the
            // same command twice.
            _Status = Status.None;
        }
    }

    /// <summary>
    /// Initializes the object by storing the data in the fields.
    /// </summary>
    /// <param name="commandNode">The node to parse the commands from.</param>
    private void Initialize(XMLNode commandNode)
    {
        // The hostname is cleared first so that a player id the database cannot resolve leaves it
        // empty, and ExecuteCommand then skips execution.
        _Hostname = string.Empty;

        if (ConfigManager.Instance.HasProperty("PlayerCommunicationPort"))
        {
            _Port = ConfigManager.Instance.GetInt("PlayerCommunicationPort");
        }
        else
        {
            _Port = 27015;
        }

        _suppressErrorWindow = GetSuppressErrorWindow(commandNode);

        // This must run before GetParameters and validation, because the player id checks throw
        // with the command line number before the parameters are read.
        GetPlayerID_and_Hostname(commandNode);

        _Command = GetExternalPlayerCommand(commandNode);

        _ParameterList = GetParameters(commandNode);

        HandleCommandSpecificParsing(_Command);
    }

    private bool GetSuppressErrorWindow(XMLNode commandNode)
    {
        bool suppressErrorWindow = false;
        XMLPropertyAttributes prop = XMLPropertyManager.getInstance.GetAttributes(commandNode);
        if (prop.HasAttribute("suppresserrorwindow"))
        {
            suppressErrorWindow = prop.GetBool("suppressErrorWindow");
        }
        return suppressErrorWindow;
    }

    private void GetPlayerID_and_Hostname(XMLNode commandNode)
    {
        XMLNode playerIDNode = commandNode.GetNode("playerID>0");
        XMLNode hostnameNode = commandNode.GetNode("hostname>0");

        // A playerID tag is required even when a hostname tag is present, because messages carry
        // the player id.
        if (playerIDNode == null)
        {
            string message = "ExternalPlayer command error: No <playerID> Tag found. Line: " + _CommandLineNumber;
            CommandParsingException e = new CommandParsingException(message);
            throw e;
        }

        // With an explicit hostname, isvariable on the playerID tag is not read, so _playerIDAsVar
        // keeps its previous value.
        if (hostnameNode != null)
        {
            _useHostnameFromXml = true;
            _PlayerID = GetPlayerID(playerIDNode);
            _Hostname = GetHostname(hostnameNode);
        }
        else
        {
            _useHostnameFromXml = false;
            _PlayerID = GetPlayerID(playerIDNode);
            GetPlayerIdVar(playerIDNode);
            if (_playerIDAsVar)
            {
                // For variable ids, the lookup uses the variable's value at parse time. OnExecute
                // looks the hostname up again before sending.
                DetermineHostnameFromPlayerID(VariableDatabase.getInstance.GetValue<string>(_PlayerID));
            }
            else
            {
                DetermineHostnameFromPlayerID(_PlayerID);
            }
        }
    }

    private void GetPlayerIdVar(XMLNode playerIDNode)
    {

        XMLPropertyAttributes prop = XMLPropertyManager.getInstance.GetAttributes(playerIDNode);
        // When the attribute is missing, the player id is treated as a literal.
        if (prop.HasAttribute("isvariable"))
        {
            _playerIDAsVar = prop.GetBool("isvariable");
        }
        else
        {
            _playerIDAsVar = false;
        }
    }

    private string GetPlayerID(XMLNode playerIDNode)
    {
        string result = string.Empty;

        result = playerIDNode.GetValue("_text");

        if (string.IsNullOrEmpty(result))
        {
            string message = "ExternalPlayer command error: No value found at the <playerID>-Node. Line: " + _CommandLineNumber;
            CommandParsingException e = new CommandParsingException(message);
            throw e;
        }

        return result;
    }

    private string GetHostname(XMLNode hostnameNode)
    {
        string result = string.Empty;
        result = hostnameNode.GetValue("_text");

        if (string.IsNullOrEmpty(result))
        {
            string message = "ExternalPlayer command error: No value found at the <hostname>-Node. Line: " + _CommandLineNumber;
            CommandParsingException e = new CommandParsingException(message);
            throw e;
        }

        return result;
    }

    private string GetExternalPlayerCommand(XMLNode commandNode)
    {
        XMLNode nodeCommand = commandNode.GetNode("cmd>0");
        string result = string.Empty;
        if (nodeCommand == null)
        {
            string message = "ExternalPlayer command error: No <cmd> Tag found. Line: " + _CommandLineNumber;
            CommandParsingException e = new CommandParsingException(message);
            throw e;
        }
        result = nodeCommand.GetValue("_text");
        if (string.IsNullOrEmpty(result))
        {
            string message = "ExternalPlayer command error: No value found at the <cmd>-Node. Line: " + _CommandLineNumber;
            CommandParsingException e = new CommandParsingException(message);
            throw e;
        }
        return result;
    }

    private Dictionary<string, ParameterStruct> GetParameters(XMLNode commandNode)
    {
        Dictionary<string, ParameterStruct> commandExternalPlayerParameters = new Dictionary<string, ParameterStruct>();

        // Each param needs a name attribute. A missing or unparsable isvariable attribute makes
        // Convert throw (a missing one yields false), and a duplicate name makes Add throw.
        XMLNodeList commandParameters = commandNode.GetNodeList("param");
        if (commandParameters != null)
        {
            foreach (XMLNode node in commandParameters)
            {
                bool isVariable = Convert.ToBoolean(node.GetValue("@isvariable"));
                string value = node.GetValue("_text");

                ParameterStruct parameterStruct = new ParameterStruct(value, isVariable);

                string key = node.GetValue("@name");
                commandExternalPlayerParameters.Add(key, parameterStruct);
            }
        }
        return commandExternalPlayerParameters;
    }

    private void DetermineHostnameFromPlayerID(string playerID)
    {
        // A null id, for example a variable that has no value, leaves the hostname unchanged.
        if (playerID == null)
        {
            return;
        }
        _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerID);
    }

    private NetworkMessage DetermineExternalPlayerCommand(string command)
    {
        NetworkMessage message = null;
        string playerIDCorrected = _PlayerID;

        // For variable ids, _PlayerID holds the variable name and the real id is read from the
        // variable database on each call.
        if (_playerIDAsVar)
        {
            playerIDCorrected = VariableDatabase.getInstance.GetValue<string>(_PlayerID);
        }

        // Names are matched exactly, including case. StartComputer and any unlisted name return
        // null, since Wake-on-LAN sends no message.
        switch (command)
        {
            case "SwitchProgram":
                message = CreateSwitchProgramMessage(playerIDCorrected);
                break;
            case "GetPlayerVolume":
                message = new VolumeRequestMessage(playerIDCorrected);
                break;
            case "SetPlayerVolume":
                message = CreateVolumeMessage();
                break;
            case "SetPlayerMute":
                message = CreateMuteMessage();
                break;
            case "IsPresentationRunning":
                message = new IsPresentationRunningRequestMessage(playerIDCorrected);
                break;
            case "GetCurrentPresentation":
                message = new CurrentPresentationRequestMessage(playerIDCorrected);
                break;
            case "StartPresentation":
                message = new StartPresentationMessage(playerIDCorrected);
                break;
            case "StopPresentation":
                message = new FinishPresentationMessage(playerIDCorrected);
                break;
            case "RestartComputer":
                message = new RestartMessage(playerIDCorrected);
                break;
            case "ShutdownComputer":
                message = new ShutdownMessage(playerIDCorrected);
                break;
            case "OnPlayerExecutedCommand":
                message = CreateOnPlayerExecutedCommandMessage();
                break;
            case "GetPlayerVariables":
                message = CreateVariableRequestMessage();
                break;
            case "GetProgramList":
                message = CreateGetProgramListRequestMessage();
                break;
            case "GetPlayerStatus":
                message = CreatePlayerStatusRequestMessage();
                break;
            default:
                //StartComputer command is not creating a NetworkMessage
                break;
        }

        return message;
    }



    /// <summary>
    /// When overriden in a derived class, executes the command. This method will block the execution of the caller until the execution is finished.
    /// </summary>
    protected override void OnExecute()
    {
        // In WorkdeskMode the command completes at once and nothing is sent to the network.
        if (VariableDatabase.getInstance.GetValue<bool>("WorkdeskMode"))
        {
            FinishCommand();
        }
        else
        {
            string playerIdCorrected = _PlayerID;
            if (_playerIDAsVar)
            {
                playerIdCorrected = VariableDatabase.getInstance.GetValue<string>(_PlayerID);
            }

            if (_useHostnameFromXml)
            {
                ExecuteCommand();
            }
            else
            {
                // An id whose hostname could not yet be resolved, or is still being looked up,
                // waits in a coroutine. Every other state runs at once with whatever hostname the
                // database returns.
                if (PlayerIDDatabase.Instance.GetHostnameStatus(playerIdCorrected) == HostState.CouldNotResolve ||
                    PlayerIDDatabase.Instance.GetHostnameStatus(playerIdCorrected) == HostState.Pending)
                {
                    _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerIdCorrected);
                    StartCoroutine(WaitForHostname(playerIdCorrected));
                }
                else
                {
                    _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerIdCorrected);
                    ExecuteCommand();
                }
            }
        }
    }

    /// <summary>
    /// Wait for the address of the PlayerId to be resolved.
    /// </summary>
    /// <param name="playerID">The playerId.</param>
    /// <returns></returns>
    private IEnumerator WaitForHostname(string playerID)
    {
        _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerID);

        // The coroutine polls once per frame while the lookup is Pending, and it has no timeout.
        while (PlayerIDDatabase.Instance.GetHostnameStatus(playerID) == HostState.Pending) //wait as long as no hostname is found
        {
            yield return null;
        }

        // Any final state other than PlayerIDNotFound runs the command with the newly looked-up
        // hostname; an unknown player id just finishes the command.
        if (PlayerIDDatabase.Instance.GetHostnameStatus(playerID) != HostState.PlayerIDNotFound)
        {
            _Hostname = PlayerIDDatabase.Instance.GetHostnameByPlayerID(playerID);
            ExecuteCommand();
        }
        else
        {
            FinishCommand();
        }
    }

    /// <summary>
    /// Executes a specific command for an external device.
    /// </summary>
    private void ExecuteCommand()
    {
        // An empty hostname skips execution: nothing is queued and no Wake-on-LAN packet is sent.
        if (!string.IsNullOrEmpty(_Hostname))
        {
            // StartComputer sends a Wake-on-LAN packet with the configured MAC address. It never
            // enters the queue and opens no connection, because no NetworkMessage exists for it.
            if (_Command.Equals("StartComputer"))
            {
                _playerCommunication.WakeOnLan(GetWoLMacAdress());
            }
            else
            {
                // The message is built at execution time, so variable parameters and a variable
                // player id take the values they hold now rather than at parse time.
                _networkMessageList.Add(DetermineExternalPlayerCommand(_Command));

                CommandExternalPlayerQueue.Instance.AddCommandToQueue(this);
            }
        }
    }

    /// <summary>
    /// Handles the network communication with the external device.
    /// </summary>
    public void HandleCommandExternalPlayer()
    {
        // Both the component's enabled flag and the private _enabled flag are set here;
        // ErrorHandling only shows an error window while _enabled is true, and OnDisable clears it
        // again.
        enabled = true; //bugfix for edge cases
        _enabled = true;

        // Only one message is taken per call. The list is filled by ExecuteCommand, and the queue
        // calls this method once the command's turn comes; an empty list leaves the command idle
        // with no connection.
        if (_networkMessageList.Count > 0)
        {
            _networkMessage = _networkMessageList[0];
            _networkMessageList.RemoveAt(0);

            //Create new PlayerCommuncationInterface here because of BeginInvoke().
            //When the BeginInvoke-Method gets invoked, the PlayerCommunicationInterface gets copied.
            //So to start a new connection, we have to create a new one.
            _playerCommunication = new PlayerCommunicationInterface();
            StartEstablishConnection();
        }
    }

    /// <summary>
    /// Handles the network messages according to the specified object type.
    /// </summary>
    /// <param name="messageObject">A NetworkMessage object with all relevant information.</param>
    private void HandleReceivedMessageObject(object messageObject)
    {
        // Any reply that is not a NetworkMessage makes the cast throw. A NetworkMessage of a type
        // not listed below is answered with a close message.
        NetworkMessage networkMessage = (NetworkMessage)messageObject;

        if (networkMessage is VolumeResponseMessage)
        {
            HandleVolumeResponse((VolumeResponseMessage)networkMessage);
        }
        else if (networkMessage is IsPresentationRunningResponseMessage)
        {
            HandleIsPresensationRunningResponse((IsPresentationRunningResponseMessage)networkMessage);
        }
        else if (networkMessage is CurrentPresentationResponseMessage)
        {
            HandleCurrentPresentationResponse((CurrentPresentationResponseMessage)networkMessage);
        }
        else if (networkMessage is VariableResponseMessage)
        {
            HandleVariableResponseMessage((VariableResponseMessage)networkMessage);
        }
        else if (networkMessage is PlayerStatusResponseMessage)
        {
            HandlePlayerStatusResponseMessage(networkMessage as PlayerStatusResponseMessage);
        }
        else if (networkMessage is MessageReceivedResponseMessage)
        {
            HandleMessageReceivedResponse((MessageReceivedResponseMessage)networkMessage);
        }
        else if (networkMessage is GetProgramListResponseMessage)
        {
            HandleGetProgramListResponse(networkMessage as GetProgramListResponseMessage);
        }
        else if (networkMessage is ErrorMessage)
        {
            HandleErrorMessage((ErrorMessage)networkMessage);
        }
        else if (networkMessage is LostConnectionMessage)
        {
            HandleLostConnectionMessage((LostConnectionMessage)networkMessage);
        }
        else
        { //no valid message object was received
            SendCloseConnectionMessage();
        }
    }

    /// <summary>
    /// Starts the try to establish a new connection through the PlayerCommunication.
    /// </summary>
    private void StartEstablishConnection()
    {
        SetConnectingStatus();
        _playerCommunication.BeginEstablishConnection(_Hostname, _Port, _establishConnectionCallback, _playerCommunication);
    }

    /// <summary>
    /// Closes an existing connection. This is the default end of communcation with an external device.
    /// </summary>
    private void CloseConnection()
    {
        // A fresh interface replaces the closed one, so the field never holds a disposed
        // connection. The status is set to Finished last; Update polls for it and calls
        // FinishCommand.
        _playerCommunication.CloseConnection();
        _playerCommunication = new PlayerCommunicationInterface();
        SetFinishedStatus();
    }

    /// <summary>
    /// Sends a message to the external device.
    /// </summary>
    private void StartSendMessage()
    {
        _Status = Status.Communicating;
        // The interface is passed as the async state so the callback gets back the same instance
        // this send used.
        _playerCommunication.BeginSendObject(_networkMessage, _sendMessageCallback, _playerCommunication);
    }

    /// <summary>
    /// Sends a closingconnection message to the external device.
    /// </summary>
    private void SendCloseConnectionMessage()
    {
        // The close message carries the id as written in the command, even when it is a variable
        // name.
        _networkMessage = new CloseConnectionMessage(_PlayerID);
        _playerCommunication.BeginSendObject(_networkMessage, _sendMessageCallback, _playerCommunication);
    }

    /// <summary>
    /// Starts the listening of incoming messages of an external device.
    /// </summary>
    private void StartReceiveMessage()
    {
        _playerCommunication.BeginReceiveObject(_receiveMessageCallback, _playerCommunication);
    }



    /// <summary>
    /// Callback to handle the result of the callback from the establish connection.
    /// </summary>
    /// <param name="result">IAsyncResult passed by default</param>
    private void EstablishConnectionCallback(IAsyncResult result)
    {
        // The callback runs on a worker thread, so the interface is taken from AsyncState, the
        // object passed to BeginEstablishConnection, rather than trusting the field, which a later
        // call may have replaced.
        _playerCommunication = (PlayerCommunicationInterface)result.AsyncState;
        _playerCommunication.EndEstablishConnection(result);
        // Connect failures do not throw here. EndEstablishConnection stores them in
        // ConnectException, and ErrorHandling then closes the interface and marks the command
        // finished.
        if (_playerCommunication.ConnectException == null)
        {
            // The send is started before the receive loop so the request is on its way before a
            // reply is awaited. The status is set to Communicating again afterwards, together with
            // its published event.
            StartSendMessage();
            StartReceiveMessage();
            SetCommunicatingStatus();
        }
        else
        {
            string playerIdCorrected = _PlayerID;
            if (_playerIDAsVar)
            {
                playerIdCorrected = VariableDatabase.getInstance.GetValue<string>(_PlayerID);
            }
            // When the id is a variable, the resolved player id is logged instead of the variable
            // name, so the message shows the device that was actually contacted.
            ErrorHandling(_playerCommunication.ConnectException.Message + " Connection Parameters - PlayerID: " + playerIdCorrected + " / Hostname: " + _Hostname);
        }
    }

    /// <summary>
    /// Callback to handle the result of the sending message.
    /// </summary>
    /// <param name="result">IAsyncResult passed by default</param>
    private void SendMessageCallback(IAsyncResult result)
    {
        _playerCommunication = (PlayerCommunicationInterface)result.AsyncState;
        _playerCommunication.EndSendObject(result);
        if (_playerCommunication.SendMessageException != null)
        {
            ErrorHandling(_playerCommunication.SendMessageException);
        }
        else
        {
            // After the close message is sent the connection ends right away. For any other
            // message the connection stays open until a reply arrives and
            // HandleReceivedMessageObject decides how to finish.
            if (_networkMessage is CloseConnectionMessage)
            {
                CloseConnection();
            }
        }
    }

    /// <summary>
    /// Callback to handle the result of the receiving message.
    /// </summary>
    /// <param name="result">IAsyncResult passed by default</param>
    private void ReceiveMessageCallback(IAsyncResult result)
    {
        _playerCommunication = (PlayerCommunicationInterface)result.AsyncState;
        object messageObject = _playerCommunication.EndReceiveObject(result);
        if (_playerCommunication.ReceiveMessageException == null)
        {
            // A null object with no exception ends the receive loop without re-arming it, so
            // nothing more is read on this connection.
            if (messageObject != null)
            {
                // The next receive is armed before the message is handled, so a reply that arrives
                // while the handler runs is not lost.
                StartReceiveMessage();
                HandleReceivedMessageObject(messageObject);
            }
        }
        else
        {
            // IOException and ObjectDisposedException are expected once CloseConnection has torn
            // down the stream under a pending receive. They are ignored so a normal close does not
            // raise an error window or close the connection a second time.
            if (_playerCommunication.ReceiveMessageException is System.IO.IOException)
            {
                //nothing - after finalizing the program, this exception gets thrown.
            }
            else if (_playerCommunication.ReceiveMessageException is ObjectDisposedException)
            {
                //nothing - after finalizing the program and removing the player communication interface, this exception gets thrown by trying to close the stream
            }
            else
            {
                ErrorHandling(_playerCommunication.ReceiveMessageException);
            }
        }
    }

    /// <summary>
    /// Sets the status to connecting.
    /// </summary>
    private void SetConnectingStatus()
    {
        EventAggregator.Instance.Publish(new PlayerCommunicationMessage(PlayerCommunicationMessage.Status.Connecting, ReferingScene));
        _Status = Status.Connecting;
        Debug.Log("(SetConnectingStatus) commandname: " + CommandName + " / status: " + _Status);
    }

    /// <summary>
    /// Sets the status to communicating.
    /// </summary>
    private void SetCommunicatingStatus()
    {
        EventAggregator.Instance.Publish(new PlayerCommunicationMessage(PlayerCommunicationMessage.Status.Communicating, ReferingScene));
        _Status = Status.Communicating;
        Debug.Log("(SetCommunicatingStatus) commandname: " + CommandName + " / status: " + _Status);
    }

    /// <summary>
    /// Sets the status to finished
    /// </summary>
    private void SetFinishedStatus()
    {
        EventAggregator.Instance.Publish(new PlayerCommunicationMessage(PlayerCommunicationMessage.Status.Finished, ReferingScene));
        _Status = Status.Finished;
        Debug.Log("(SetFinishedStatus) commandname: " + CommandName + " / status: " + _Status);
    }



    /// <summary>
    /// Handles the volume response and sets the variable in the database to the received value.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleVolumeResponse(VolumeResponseMessage networkMessage)
    {
        ParameterStruct returnValue;
        // Validation guarantees that "returnValue" exists, and its text names the variable that
        // receives the reply.
        _ParameterList.TryGetValue("returnValue", out returnValue);
        VariableDatabase.getInstance.SetValue(returnValue.GetParameter(), networkMessage.Volume);
        SendCloseConnectionMessage();
    }

    /// <summary>
    /// Handles the ispresentationrunning response and sets the variable in the database to the received value.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleIsPresensationRunningResponse(IsPresentationRunningResponseMessage networkMessage)
    {
        ParameterStruct returnValue;
        _ParameterList.TryGetValue("returnValue", out returnValue);
        VariableDatabase.getInstance.SetValue(returnValue.GetParameter(), networkMessage.IsRunning);
        SendCloseConnectionMessage();
    }

    /// <summary>
    /// Handles the current presentation response and sets the variables in the database to the received values.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleCurrentPresentationResponse(CurrentPresentationResponseMessage networkMessage)
    {
        ParameterStruct programName;
        ParameterStruct rootPlaylist;
        _ParameterList.TryGetValue("programName", out programName);
        _ParameterList.TryGetValue("rootPlaylist", out rootPlaylist);
        VariableDatabase.getInstance.SetValue(programName.GetParameter(), networkMessage.ProgramName);
        VariableDatabase.getInstance.SetValue(rootPlaylist.GetParameter(), networkMessage.rootSceneName);
        SendCloseConnectionMessage();
        // The callback is given the player id as written in the command, which may be a variable
        // name.
        if (_getCurrentPresentationCallbackMethod != null)
        {
            _getCurrentPresentationCallbackMethod(_PlayerID, networkMessage.ProgramName, networkMessage.rootSceneName);
        }
    }

    /// <summary>
    /// Handles the variable response message and sets the variable in the database to the received values.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleVariableResponseMessage(VariableResponseMessage networkMessage)
    {
        foreach (KeyValuePair<string, object> pair in networkMessage.Values)
        {
            // Only values whose names were requested as parameters are stored, and each is stored
            // under the variable named by that parameter's text.
            foreach (KeyValuePair<string, ParameterStruct> paramPair in _ParameterList)
            {
                if (pair.Key.Equals(paramPair.Key))
                {
                    VariableDatabase.getInstance.SetValue(paramPair.Value.GetParameter(), pair.Value);
                    break;
                }
            }
        }
        SendCloseConnectionMessage();
    }

    /// <summary>
    /// Handles the GetProgamListResponse and sets the variable in the database to the received values.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleGetProgramListResponse(GetProgramListResponseMessage networkMessage)
    {
        ParameterStruct returnValue;
        _ParameterList.TryGetValue("returnValue", out returnValue);
        VariableDatabase.getInstance.SetValue(returnValue.GetParameter(), networkMessage.Programs);
        SendCloseConnectionMessage();
    }

    /// <summary>
    /// Handles the player status response message.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandlePlayerStatusResponseMessage(PlayerStatusResponseMessage networkMessage)
    {
        SendCloseConnectionMessage();
    }

    /// <summary>
    /// If the recipient of the message confirms the receiving of the message, check if the message was closing. If this is true, close the connection.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleMessageReceivedResponse(MessageReceivedResponseMessage networkMessage)
    {
        // A confirmation of the close message ends the session. A confirmation of any other
        // command is answered with a close message, which leads to a second confirmation and then
        // to CloseConnection.
        if (_networkMessage is CloseConnectionMessage)
        {
            CloseConnection();
        }
        else
        {
            SendCloseConnectionMessage();
        }
    }

    /// <summary>
    /// Handles the error message.
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleErrorMessage(ErrorMessage networkMessage)
    {
        // The close message is sent before the error is reported. ErrorHandling then calls
        // CloseConnection directly, so the session ends even if the close message gets no
        // confirmation.
        SendCloseConnectionMessage();

        if (networkMessage.GetException != null)
        {
            ErrorHandling(networkMessage.GetException);
        }
        else
        {
            ErrorHandling(networkMessage.GetErrorMessage);
        }
    }

    /// <summary>
    /// Handles the message in case of a loss of connection
    /// </summary>
    /// <param name="networkMessage">Message which was sent from the external device.</param>
    private void HandleLostConnectionMessage(LostConnectionMessage networkMessage)
    {
        ErrorHandling("Lost connection to the server. Closing connection.");
        CloseConnection();
    }



    /// <summary>
    /// Creates the instance of the SwitchProgramMessage.
    /// </summary>
    /// <returns>SwitchProgramMessage</returns>
    private SwitchProgramMessage CreateSwitchProgramMessage(string playerIDCorrected)
    {
        ParameterStruct programName;
        _ParameterList.TryGetValue("programName", out programName);
        string programNameParam = DetermineParameter<string>(programName);

        ParameterStruct rootPlaylist;
        _ParameterList.TryGetValue("rootPlaylist", out rootPlaylist);
        string rootPlaylistParam = DetermineParameter<string>(rootPlaylist);

        return new SwitchProgramMessage(playerIDCorrected, programNameParam, rootPlaylistParam);
    }

    /// <summary>
    /// Creates the instance of a VolumeMessage.
    /// </summary>
    /// <returns>VolumeMessage</returns>
    private VolumeMessage CreateVolumeMessage()
    {
        ParameterStruct volume;
        _ParameterList.TryGetValue("volume", out volume);
        int volumeParam = DetermineParameter<int>(volume);
        return new VolumeMessage(CorrectedPlayerID, volumeParam);
    }

    /// <summary>
    /// Creates the instance of a MuteMessage.
    /// </summary>
    /// <returns>MuteMessage</returns>
    private MuteMessage CreateMuteMessage()
    {
        ParameterStruct mute;
        _ParameterList.TryGetValue("mute", out mute);
        bool muteParam = DetermineParameter<bool>(mute);
        return new MuteMessage(CorrectedPlayerID, muteParam);
    }

    /// <summary>
    /// Creats the instance of the OnPlayerExecutedCommandMessage.
    /// </summary>
    /// <returns>OnPlayerExecutedCommandMessage</returns>
    private OnPlayerExecutedCommandMessage CreateOnPlayerExecutedCommandMessage()
    {
        string command = string.Empty;
        List<string> parameters = new List<string>();
        // The "command" entry becomes the command name, and every other entry becomes a positional
        // argument in dictionary enumeration order.
        foreach (KeyValuePair<string, ParameterStruct> pair in _ParameterList)
        {
            if (pair.Key.Equals("command"))
            {
                command = DetermineParameter<string>(pair.Value);
            }
            else
            {
                string param = DetermineParameter<string>(pair.Value);
                parameters.Add(param);
            }
        }

        string[] paramArray = parameters.ToArray();

        return new OnPlayerExecutedCommandMessage(CorrectedPlayerID, command, paramArray);
    }

    /// <summary>
    /// Creates the instance of the VariableRequestMessage.
    /// </summary>
    /// <returns>VariableRequestMessage</returns>
    private VariableRequestMessage CreateVariableRequestMessage()
    {
        // The parameter names, not their values, are sent as the names of the variables requested.
        string[] nameArray = new string[_ParameterList.Count];
        int i = 0;
        foreach (KeyValuePair<string, ParameterStruct> pair in _ParameterList)
        {
            nameArray[i] = pair.Key;
            i++;
        }
        return new VariableRequestMessage(CorrectedPlayerID, nameArray);
    }

    /// <summary>
    /// Creates the instance of the GetProgramListRequestMessage.
    /// </summary>
    /// <returns>GetProgramListRequestMessage</returns>
    private GetProgramListRequestMessage CreateGetProgramListRequestMessage()
    {
        return new GetProgramListRequestMessage(CorrectedPlayerID);
    }

    /// <summary>
    /// Creates the instance of the PlayerStatusRequestMessage.
    /// </summary>
    /// <returns>PlayerStatusRequestMessage</returns>
    private PlayerStatusRequestMessage CreatePlayerStatusRequestMessage()
    {
        return new PlayerStatusRequestMessage(CorrectedPlayerID);
    }

    /// <summary>
    /// The player ID the messages carry: the variable's value when the ID is a variable.
    /// </summary>
    private string CorrectedPlayerID
    {
        get { return _playerIDAsVar ? VariableDatabase.getInstance.GetValue<string>(_PlayerID) : _PlayerID; }
    }

    /// <summary>
    /// Gets the wake on lan mac adress.
    /// </summary>
    /// <returns>Mac-Adress in shape 00-11-22-33-44-55</returns>
    /// <exception cref="CommandParsingException">Is thrown if a parameter is incorrect.</exception>
    private string GetWoLMacAdress()
    {
        ParameterStruct macAdress;
        _ParameterList.TryGetValue("macAdress", out macAdress);
        return DetermineParameter<string>(macAdress);
    }

    /// <summary>
    /// Determines if a parameter is a variable and returns the value of a variable or the value of a literal.
    /// </summary>
    /// <typeparam name="T">Type of the parameter value</typeparam>
    /// <param name="parameter">Parameter struct with all relevant information about the parameter</param>
    /// <returns>the value of the parameter</returns>
    private T DetermineParameter<T>(ParameterStruct parameter)
    {
        // With isvariable set, the stored string is a variable name that is looked up under type
        // T. Otherwise the literal text is converted; for example "75" becomes 75 for int and
        // "true" becomes true for bool. Text that cannot be converted throws.
        T result = default(T);

        // A key that is missing from the parameter list arrives here as a default struct: a null
        // parameter and IsVariable false.
        if (parameter.GetIsVariable())
        {
            result = VariableDatabase.getInstance.GetValue<T>(parameter.GetParameter());
        }
        else
        {
            result = (T)Convert.ChangeType(parameter.GetParameter(), typeof(T));
        }

        return result;
    }



    /// <summary>
    /// Creates an error display if the command is in execution and hands over the severity level.
    /// </summary>
    /// <param name="exception">Exception the error display shows as message.</param>
    private void ErrorHandling(Exception exception)
    {
        Debug.LogException(exception);

        // The window is shown only while the command is active and not suppressed; in that case
        // the status becomes Error. CloseConnection then sets it to Finished, so Update still
        // finishes the command.
        if (_enabled && !_suppressErrorWindow)
        {
            ErrorDisplay.Instance.ShowErrorDisplay(exception, ReferingScene);
            _Status = Status.Error;
        }

        // Every error path closes the connection and sets Finished. This is what lets Update call
        // FinishCommand, so a failed command never stays in Connecting or Communicating.
        CloseConnection();
    }

    /// <summary>
    /// Creates an error display if the command is in execution and hands over the severity level.
    /// </summary>
    /// <param name="errorMessage">Message to log and display.</param>
    private void ErrorHandling(string errorMessage)
    {
        Debug.LogError(errorMessage);

        if (_enabled && !_suppressErrorWindow)
        {
            ErrorDisplay.Instance.ShowErrorDisplay(errorMessage, ReferingScene);
            _Status = Status.Error;
        }

        CloseConnection();
    }

    #region parsing helpers
    private void HandleCommandSpecificParsing(string command)
    {
        switch (command)
        {
            case "SwitchProgram":
                HandleSwitchProgramParsing();
                break;
            case "SetPlayerMute":
                HandleSetPlayerMuteParsing();
                break;
            case "GetPlayerVolume":
                HandleGetPlayerVolumeParsing();
                break;
            case "SetPlayerVolume":
                HandleSetPlayerVolumeParsing();
                break;
            case "IsPresentationRunning":
                HandleIsPresentationRunningParsing();
                break;
            case "GetCurrentPresentation":
                HandleGetCurrentPresentationParsing();
                break;
            case "GetPlayerVariables":
                HandleGetPlayerVariablesParsing();
                break;
            case "StartComputer":
                HandleStartComputerParsing();
                break;
            case "OnPlayerExecutedCommand":
                HandleOnPlayerExecutedCommandParsing();
                break;
            case "GetPlayerStatus":
                HandleGetPlayerStatusCommandParsing();
                break;
            case "GetProgramList":
                HandleGetProgramListCommandParsing();
                break;
            case "RestartComputer":
            case "ShutdownComputer":
            case "StartPresentation":
            case "StopPresentation":
                // These commands take no parameters, and any that are given are not checked.
                break;
            default:
                HandleUnknownCommandParsing();
                break;
        }
    }

    private void HandleSwitchProgramParsing()
    {
        // An exact count plus the key check rejects both missing and extra parameters.
        // SwitchProgram and GetCurrentPresentation each need exactly programName and rootPlaylist.
        if (_ParameterList.Count != 2)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters are: 'programName', 'rootPlaylist'";
            ThrowCommandParsingException(message);
        }
        else if (!(_ParameterList.ContainsKey("programName") && _ParameterList.ContainsKey("rootPlaylist")))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameters: 'programName', 'rootPlaylist'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleSetPlayerMuteParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameter: 'mute'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("mute"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'mute'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleGetPlayerVolumeParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameter: 'returnValue'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("returnValue"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'returnValue'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleSetPlayerVolumeParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameter: 'volume'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("volume"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'volume'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleIsPresentationRunningParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameter: 'returnValue'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("returnValue"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'returnValue'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleGetCurrentPresentationParsing()
    {
        if (_ParameterList.Count != 2)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters are: 'programName', 'rootPlaylist'";
            ThrowCommandParsingException(message);
        }
        else if (!(_ParameterList.ContainsKey("programName") && _ParameterList.ContainsKey("rootPlaylist")))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameters: 'programName', 'rootPlaylist'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleGetPlayerVariablesParsing()
    {
        // GetPlayerVariables accepts any number of parameters, as long as there is at least one.
        if (_ParameterList.Count < 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters: 1 or more.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleStartComputerParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameter: 'macAdress'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("macAdress"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'macAdress'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleOnPlayerExecutedCommandParsing()
    {
        if (_ParameterList.Count < 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters: 1 or more.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("command"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'command'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleGetPlayerStatusCommandParsing()
    {
        // At least one parameter is required, and it must include "command".
        if (_ParameterList.Count < 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters: 'PlayerID', 'Variable'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("command"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'command'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleGetProgramListCommandParsing()
    {
        if (_ParameterList.Count != 1)
        {
            string message = "Command doesn't have the correct number of parameters. Expected parameters: 'PlayerID', 'returnValue'.";
            ThrowCommandParsingException(message);
        }
        else if (!_ParameterList.ContainsKey("returnValue"))
        {
            string message = "Command doesn't have the correct parameter. Excpected parameter: 'returnValue'.";
            ThrowCommandParsingException(message);
        }
    }

    private void HandleUnknownCommandParsing()
    {
        string message = "Command isn't known as external player command.";
        ThrowCommandParsingException(message);
    }

    /// <summary>
    /// Throws a command parsing exception containing the specified message
    /// </summary>
    /// <param name="message"></param>
    private void ThrowCommandParsingException(string message)
    {
        // The command line number is appended so the parse error points to the script line that
        // caused it.
        message += " Commandline: " + _CommandLineNumber;
        CommandParsingException e = new CommandParsingException(message);
        throw e;
    }
    #endregion
    /// <summary>
    /// Defines the parameter of the command.
    /// </summary>
    public struct ParameterStruct
    {
        /// <summary>
        /// Value of the parameter.
        /// </summary>
        private string Parameter;
        /// <summary>
        /// Variable if the parameter is a literal or a variable.
        /// </summary>
        private bool IsVariable;

        /// <summary>
        /// Initialize the struct.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="isVariable"></param>
        public ParameterStruct(string parameter, bool isVariable)
        {
            Parameter = parameter;
            IsVariable = isVariable;
        }

        /// <summary>
        /// Gets the parameter
        /// </summary>
        /// <returns></returns>
        public string GetParameter()
        {
            return Parameter;
        }

        /// <summary>
        /// Gets if the variable is literal (false) or variable (true)
        /// </summary>
        /// <returns></returns>
        public bool GetIsVariable()
        {
            return IsVariable;
        }
    }

    /// <summary>
    /// This is called after a current presentation reply, with the program name and the root scene
    /// name as received.
    /// </summary>
    public delegate void GetCurrentPresentationCallbackMethod(string playerID, string programName, string rootPlaylist);
}
