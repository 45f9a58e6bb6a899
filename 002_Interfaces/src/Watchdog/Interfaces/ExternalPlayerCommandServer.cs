/*
 * Accepts one remote control client on a configured port, receives its command messages
 * asynchronously and carries them out on the local player, the watchdog or the computer itself.
 * The receive callback parks each incoming object in a static field; the owner polls
 * MessageReceived and then calls HandleReceivedMessage, which dispatches by message type to
 * handlers that send RPCs to the player, query the command manager or guard, or run a system
 * shutdown, and most handlers answer with a response message. A listen, receive or send error, a
 * close request, a lost connection or a null message all lead to ResetServer, which discards the
 * connection object and listens again. Requests to start or finish a presentation are kept as
 * flags that stay set until the owner resets them. Init must run once before any other member is
 * used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Networking.PCP.Messages;

namespace Watchdog.Interfaces
{
    public class ExternalPlayerCommandServer
    {
        #region Private Members

        #region Network Onjects

        /// <summary>
        /// Read from configuration in Init; every incoming message must carry this ID, and every
        /// reply is stamped with it.
        /// </summary>
        private string _playerID;
        /// <summary>
        /// Current connection object. ResetServer replaces it, and the callbacks compare their
        /// AsyncState against it to drop completions from a replaced object.
        /// </summary>
        private PlayerCommunicationInterface _playerCommunication;

        #endregion

        #region Callbacks

        /// <summary>
        /// Delegates are created once in InitializeCallbackMethods and reused for every listen,
        /// receive and send, including after a reset.
        /// </summary>
        private AsyncCallback _playerConnectedCallback;
        private AsyncCallback _receivedMessageCallback;
        private AsyncCallback _sendMessageCallback;

        #endregion

        #region Configurations

        /// <summary>
        /// Defaults to 27015 unless the configuration overrides it; the same port is reused when
        /// the server is reset.
        /// </summary>
        private int _port;

        #endregion

        #region States

        /// <summary>
        /// True from a successful accept until the next reset; SendErrorMessage sends nothing while
        /// it is false.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Cleared at the start of every dispatch and set only by handlers that pass the request on
        /// to the player or switch its program.
        /// </summary>
        private bool _onPlayerHandledMessage;

        #endregion

        #region Messages

        /// <summary>
        /// Static, so every instance shares one slot. Holds the latest received message until
        /// DetermineNetworkMessage clears it; a newer message arriving first takes its place.
        /// </summary>
        private static object _receivedNetworkMessage;

        #endregion

        #region Flags

        /// <summary>
        /// Set while ResetServer runs so that a nested call during the reset does nothing.
        /// </summary>
        bool _resettingServer;

        #endregion

        #region External Requests

        /// <summary>
        /// Set by the presentation handlers and cleared only by the matching Reset method, by Init,
        /// or (for the activate flag) by a finish request.
        /// </summary>
        bool _activatePresentationModeRequested;
        bool _deactivatePresentationModeRequested;

        #endregion

        #endregion

        public ExternalPlayerCommandServer()
        {

        }

        #region Properties

        /// <summary>
        /// Stays true after a start request until ResetActivatePresentationModeRequested or a
        /// finish request clears it.
        /// </summary>
        public bool ActivatePresentationModeRequested
        {
            get { return _activatePresentationModeRequested; }
        }

        /// <summary>
        /// Stays true after a finish request until ResetDeactivatePresentationModeRequested clears
        /// it.
        /// </summary>
        public bool DeactivatePresentationModeRequested
        {
            get { return _deactivatePresentationModeRequested; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
        }

        /// <summary>
        /// Reports whether the last dispatched message was one that the player or the program
        /// switch acted on.
        /// </summary>
        public bool OnPlayerHandledMessage
        {
            get { return _onPlayerHandledMessage; }
        }

        #endregion

        /// <summary>
        /// Order matters: the callbacks, port and connection object must exist before StartServer
        /// passes them to BeginListen. The presentation flags are cleared afterwards, so no request
        /// can arrive before they are set.
        /// </summary>
        public void Init()
        {
            _receivedNetworkMessage = null;

            InitializeCallbackMethods();

            _port = InitializePort();
            _playerID = InitializePlayerID();
            _playerCommunication = new PlayerCommunicationInterface();

            _resettingServer = false;

            StartServer();

            _deactivatePresentationModeRequested = false;
            _activatePresentationModeRequested = false;
        }

        /// <summary>
        /// Sends a close message carrying the player ID through the connection's Shutdown;
        /// _isConnected is left as it is.
        /// </summary>
        public void Shutdown()
        {
            String logMsg = "Shutting down player communication server...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // Uses whatever connection object is current, so Init must have run first.
            _playerCommunication.Shutdown(new CloseConnectionMessage(_playerID));

            logMsg = "Player communication server was shut down.";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);
        }


        #region Initalize Methods

        private int InitializePort()
        {
            int port = 27015;

            // The port is only read when the key exists, so a missing setting keeps the default
            // rather than failing.
            if (ConfigManager.Instance.HasProperty("PlayerCommunicationPort"))
            {
                port = ConfigManager.Instance.GetInt("PlayerCommunicationPort");
            }

            return port;
        }

        private string InitializePlayerID()
        {
            return ConfigManager.Instance.GetString("playerID");
        }

        private void InitializeCallbackMethods()
        {
            // These wrap the private callbacks below; the same instances are passed to every Begin
            // call.
            _playerConnectedCallback = new AsyncCallback(PlayerConnectedCallback);
            _receivedMessageCallback = new AsyncCallback(ReceivedMessageCallback);
            _sendMessageCallback = new AsyncCallback(SendMessageCallback);
        }

        #endregion

        /// <summary>
        /// True while a received message waits for HandleReceivedMessage; the owner is expected to
        /// poll this before calling it.
        /// </summary>
        public bool MessageReceived()
        {
            bool result = false;
            if (_receivedNetworkMessage != null)
            {
                result = true;
            }
            return result;
        }

        #region Server Handling

        private void StartServer()
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Starting player communication server...");
            // The connection object is passed as the async state so PlayerConnectedCallback can
            // recover it from the result.
            _playerCommunication.BeginListen(_port, _playerConnectedCallback, _playerCommunication); //Start listen and set player connected callback
        }

        private void StartReceivingMessage()
        {
            // The connection object travels as state so the callback can tell whether it still
            // belongs to the current connection.
            _playerCommunication.BeginReceiveObject(_receivedMessageCallback, _playerCommunication); //Start receiving message and set receive callback
        }

        /// <summary>
        /// Call only after MessageReceived returns true: the dispatch casts the stored object and
        /// reads its PlayerID, which a null message cannot supply.
        /// </summary>
        public void HandleReceivedMessage()
        {
            DetermineNetworkMessage(_receivedNetworkMessage); //Determine requested network message and perform requested task
        }

        public void ResetActivatePresentationModeRequested()
        {
            _activatePresentationModeRequested = false;
        }

        public void ResetDeactivatePresentationModeRequested()
        {
            _deactivatePresentationModeRequested = false;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Runs when the listen completes. The receive loop starts only on success; any listen
        /// exception goes to ErrorHandling, which resets and listens again.
        /// </summary>
        private void PlayerConnectedCallback(IAsyncResult result) //Callback executed when a client connected
        {
            // Takes the connection back from the async state passed to BeginListen, so it matches
            // the object listen was started on.
            _playerCommunication = (PlayerCommunicationInterface)result.AsyncState;
            _playerCommunication.EndListen(result);
            if (_playerCommunication.ListenException == null)
            {
                //Start receiving messages
                StartReceivingMessage();

                //Set connected state
                _isConnected = true;
            }
            else
            {
                this.ErrorHandling(_playerCommunication.ListenException);
            }
        }

        /// <summary>
        /// EndReceiveObject is called before the stale check so every started receive is completed,
        /// even on a replaced connection.
        /// </summary>
        private void ReceivedMessageCallback(IAsyncResult result) //Callback executed when a message was received
        {
            PlayerCommunicationInterface communication = (PlayerCommunicationInterface)result.AsyncState;
            object networkMessage = communication.EndReceiveObject(result);
            if (communication != _playerCommunication)
            {
                return; //Message belongs to a connection that was already replaced
            }

            if (_playerCommunication.ReceiveMessageException == null)
            {
                // A close request resets the server instead of being queued, and receiving is not
                // restarted on this connection.
                if (networkMessage is CloseConnectionMessage)
                {
                    HandleCloseConnection((CloseConnectionMessage)networkMessage);
                }
                else if (networkMessage != null)
                {
                    // The message is parked for the owner to handle, and the next receive starts
                    // at once, so a later message can take its place before it is handled.
                    _receivedNetworkMessage = networkMessage;
                    //Start receiving messages
                    StartReceivingMessage();
                }
                else
                {
                    // A null object with no exception is taken as the end of the connection and
                    // triggers a reset.
                    ResetServer();
                }
            }
            else
            {
                this.ErrorHandling(_playerCommunication.ReceiveMessageException);
            }
        }

        /// <summary>
        /// Send failures on the current connection reset the server; completions from a replaced
        /// connection are ignored after being ended.
        /// </summary>
        private void SendMessageCallback(IAsyncResult result) //Callback executed when a message was sent
        {
            PlayerCommunicationInterface communication = (PlayerCommunicationInterface)result.AsyncState;
            communication.EndSendObject(result);
            if (communication != _playerCommunication)
            {
                return; //Message belongs to a connection that was already replaced
            }
            if (_playerCommunication.SendMessageException != null)
            {
                this.ErrorHandling(_playerCommunication.SendMessageException);
            }
        }

        #endregion

        /// <summary>
        /// Order matters: marking disconnected first stops SendErrorMessage from using the old
        /// connection, which is closed and stopped before a fresh object starts listening on the
        /// same port with the same accept callback.
        /// </summary>
        private void ResetServer()
        {
            if (!_resettingServer)
            {
                _resettingServer = true;

                _isConnected = false;
                _playerCommunication.CloseConnection();
                _playerCommunication.StopListen();
                _playerCommunication = new PlayerCommunicationInterface();
                _playerCommunication.BeginListen(_port, _playerConnectedCallback, _playerCommunication); //Start listen and set player connected callback

                string logMsg = "Player communictaiton server succsessfully resetted...";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

                _resettingServer = false;
            }
        }

        #region Control of Game/External application

        #region Message Handling

        /// <summary>
        /// Clears the shared slot first so MessageReceived turns false even if a handler throws.
        /// Types are tested in order and only the first match runs.
        /// </summary>
        private void DetermineNetworkMessage(object messageObject)
        {
            _receivedNetworkMessage = null;

            String logMsg = "Starting Message Handling...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // The cast throws an InvalidCastException for an object that is not a NetworkMessage.
            NetworkMessage networkMessage = (NetworkMessage)messageObject;

            _onPlayerHandledMessage = false;
            // A lost connection is tested before the ID check, so it resets the server whatever
            // player ID it carries.
            if (networkMessage is LostConnectionMessage)
            {
                HandleLostConnectionMessage((LostConnectionMessage)networkMessage);
            }
            else if (!_playerID.Equals(networkMessage.PlayerID))
            {
                SendErrorMessage("Wrong PlayerID, I'm not the requested player. Requested PlayerID:" + networkMessage.PlayerID + " - Local PlayerID is: " + _playerID);
            }
            else if (networkMessage is SwitchProgramMessage)
            {
                HandleSwitchProgram((SwitchProgramMessage)networkMessage);
            }
            else if (networkMessage is ShutdownMessage)
            {
                HandleShutdownComputer((ShutdownMessage)networkMessage);
            }
            else if (networkMessage is RestartMessage)
            {
                HandleRestartComputer((RestartMessage)networkMessage);
            }
            else if (networkMessage is OnPlayerExecutedCommandMessage)
            {
                HandleSendCommandToPlayer((OnPlayerExecutedCommandMessage)networkMessage);
            }
            else if (networkMessage is MuteMessage)
            {
                HandleSetPlayerMute((MuteMessage)networkMessage);
            }
            else if (networkMessage is VolumeMessage)
            {
                HandleSetPlayerVolume((VolumeMessage)networkMessage);
            }
            else if (networkMessage is VolumeRequestMessage)
            {
                HandleVolumeRequest((VolumeRequestMessage)networkMessage);
            }
            else if (networkMessage is IsPresentationRunningRequestMessage)
            {
                HandleIsPresentationRunningRequest((IsPresentationRunningRequestMessage)networkMessage);
            }
            else if (networkMessage is StartPresentationMessage)
            {
                HandleStartPresentation((StartPresentationMessage)networkMessage);
            }
            else if (networkMessage is FinishPresentationMessage)
            {
                HandleFinishPresentation((FinishPresentationMessage)networkMessage);
            }
            else if (networkMessage is CurrentPresentationRequestMessage)
            {
                HandleCurrentPresentationRequest((CurrentPresentationRequestMessage)networkMessage);
            }
            else if (networkMessage is VariableRequestMessage)
            {
                HandleGetVariableRequest((VariableRequestMessage)networkMessage);
            }
            else if (networkMessage is PlayerStatusRequestMessage)
            {
                HandleGetPlayerStatusRequest((networkMessage as PlayerStatusRequestMessage));
            }
            else if (networkMessage is GetProgramListRequestMessage)
            {
                HandleGetProgramListRequest((networkMessage as GetProgramListRequestMessage));
            }
            else if (networkMessage is ErrorMessage)
            {
                HandleErrorMessage((ErrorMessage)networkMessage);
            }
            else
            {
                SendErrorMessage("Request isn't supported by the server.");
            }
        }

        #endregion

        #region ExternalRequests

        /// <summary>
        /// Both ProgramName and RootSceneName must be non-empty; otherwise only an error reply is
        /// sent and _onPlayerHandledMessage stays false.
        /// </summary>
        private void HandleSwitchProgram(SwitchProgramMessage networkMessage)
        {
            String logMsg = "Received switch program command. Trying to switch to: " + networkMessage.ProgramName;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            if (!String.IsNullOrEmpty(networkMessage.ProgramName) && !String.IsNullOrEmpty(networkMessage.RootSceneName))
            {
                TimeTableEntry nextTimetableEntry = new TimeTableEntry(networkMessage.ProgramName, networkMessage.RootSceneName, networkMessage.EndingLevel);
                TimeTableEntry currentTimetableEntry = Watchdog.Commands.CommandManager.GetInstance().GetCurrentProgram();

                _onPlayerHandledMessage = true;
                // When the requested entry equals the program already playing, no switch happens
                // and the guard's activate request is cleared; in both branches the default reply
                // follows.
                if (nextTimetableEntry.Equals(currentTimetableEntry))
                {
                    logMsg = "No Switch: Programm\"" + networkMessage.ProgramName + "\" already playing.";
                    LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, logMsg);

                    Guard.GetInstance().ResetActivatePresentationModeRequested();
                }
                else
                {
                    Watchdog.Commands.CommandManager.GetInstance().SwitchProgram(nextTimetableEntry, true);
                }

                SendMessageReceivedResponse();
            }
            else
            {
                SendErrorMessage("ProgramName and/or RootPlaylist value(s) are incorrect.");
            }
        }

        /// <summary>
        /// The reply is only begun before the shutdown process starts, so its delivery is not
        /// awaited. The Windows shutdown arguments /s /t 0 power off with no delay.
        /// </summary>
        private void HandleShutdownComputer(ShutdownMessage networkMessage)
        {
            String logMsg = "Received shutdown command. Performing computer shutdown...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, logMsg);

            SendMessageReceivedResponse();

            Process.Start("shutdown", "/s /t 0");
        }

        private void HandleRestartComputer(RestartMessage networkMessage)
        {
            String logMsg = "Received restart command. Performing computer restart...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, logMsg);

            SendMessageReceivedResponse();

            // /r with /t 0 asks Windows to restart immediately.
            Process.Start("shutdown", "/r /t 0");
        }

        /// <summary>
        /// Joins the command and its parameters with semicolons, e.g. "play" with parameters "a"
        /// and "b" becomes "play;a;b", and sends that string to the player.
        /// </summary>
        private void HandleSendCommandToPlayer(OnPlayerExecutedCommandMessage networkMessage)
        {
            _onPlayerHandledMessage = true;

            String command = networkMessage.Command;
            foreach (String param in networkMessage.Parameters)
            {
                command += String.Concat(";", param);
            }

            String logMsg = "Received unknown command. Sending command to the player: " + command;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // RPCMode.AllBuffered sends the call to every peer including this one and keeps it
            // buffered for peers that connect later.
            Guard.GetInstance().GetComponent<NetworkView>().RPC("ReceiveingPlayerCommandRPC", RPCMode.AllBuffered, command);

            SendMessageReceivedResponse();
        }

        private void HandleSetPlayerMute(MuteMessage networkMessage)
        {
            _onPlayerHandledMessage = true;

            Boolean mute = networkMessage.Mute;

            String logMsg = "Received mute state for the player: " + mute;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // Forwarded through the same buffered RPC path as commands; the default reply confirms
            // receipt, not the player's result.
            Guard.GetInstance().GetComponent<NetworkView>().RPC("SetPlayerMuteRPC", RPCMode.AllBuffered, mute);

            SendMessageReceivedResponse();
        }

        private void HandleSetPlayerVolume(VolumeMessage networkMessage)
        {
            _onPlayerHandledMessage = true;

            int volume = networkMessage.Volume;

            String logMsg = "Received new volume for the player: " + volume;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // The volume value is passed on unchanged; no range check is made here.
            Guard.GetInstance().GetComponent<NetworkView>().RPC("SetPlayerVolumeRPC", RPCMode.AllBuffered, volume);

            SendMessageReceivedResponse();
        }

        /// <summary>
        /// No reply is sent here: CommandManager later calls VolumeRequestCallback, which sends the
        /// volume response.
        /// </summary>
        private void HandleVolumeRequest(VolumeRequestMessage networkMessage)
        {
            _onPlayerHandledMessage = true;

            String logMsg = "Received player volume reqeust. Handling request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            Watchdog.Commands.CommandManager.GetInstance().RequestPlayerVolume(VolumeRequestCallback);
        }

        private void HandleIsPresentationRunningRequest(IsPresentationRunningRequestMessage networkMessage)
        {
            String logMsg = "Received presentation status request. Handling request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // Reads the guard's presentation mode directly and answers with it; no other state
            // changes.
            bool presentationMode = Guard.GetInstance().GetPresentationMode();

            SendIsPresentationRunningResponse(presentationMode);
        }

        /// <summary>
        /// Guarding stops at once, and the owner learns of the request through
        /// ActivatePresentationModeRequested.
        /// </summary>
        private void HandleStartPresentation(StartPresentationMessage networkMessage)
        {
            String logMsg = "Presentation is started, stopping watchdog guarding...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            Guard.GetInstance().StopGuarding();
            _activatePresentationModeRequested = true;

            SendMessageReceivedResponse();
        }

        /// <summary>
        /// Guarding and the timetable are only restarted when the guard is in presentation mode,
        /// but the flags and the reply are always set, so repeated finish requests are answered
        /// without side effects.
        /// </summary>
        private void HandleFinishPresentation(FinishPresentationMessage networkMessage)
        {
            if (Guard.GetInstance().PresentationMode)
            {
                String logMsg = "Presentation is finished, restarting watchdog guarding...";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

                TimeTableManager.GetInstance().ResetTimetable();

                Guard.GetInstance().StartGuarding();
            }

            // Clearing the activate flag here cancels a start request the owner has not yet
            // handled.
            _deactivatePresentationModeRequested = true;
            _activatePresentationModeRequested = false;

            SendMessageReceivedResponse();
        }

        private void HandleCurrentPresentationRequest(CurrentPresentationRequestMessage networkMessage)
        {
            String logMsg = "Received current presentation request. Handling Request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // Both names come from the command manager's static current program and are sent back
            // unvalidated.
            String programName = Watchdog.Commands.CommandManager.CurrentProgram.GetProgrammName();
            String rootSceneName = Watchdog.Commands.CommandManager.CurrentProgram.GetRootSceneName();

            SendCurrentPresentationResponse(programName, rootSceneName);
        }

        /// <summary>
        /// Joins the names with semicolons, e.g. ["a","b","c"] becomes "a;b;c"; an empty array
        /// leaves the string empty. The reply comes later through VariableRequestCallback.
        /// </summary>
        private void HandleGetVariableRequest(VariableRequestMessage networkMessage)
        {
            _onPlayerHandledMessage = true;

            String logMsg = "Received player variables reqeust. Handling Request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            String variableNames = String.Empty;
            for (int i = 0; i < networkMessage.VariableNames.Length; i++)
            {
                if (i == 0)
                    variableNames = networkMessage.VariableNames[i];
                else
                    variableNames += String.Concat(";", networkMessage.VariableNames[i]);
            }

            Watchdog.Commands.CommandManager.GetInstance().RequestPlayerVariables(variableNames, VariableRequestCallback);
        }

        /// <summary>
        /// The status is read inside SendPlayerStatusResponse at send time.
        /// </summary>
        private void HandleGetPlayerStatusRequest(PlayerStatusRequestMessage networkMessage)
        {
            String logMsg = "Received player status request. Handling Request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            SendPlayerStatusResponse();
        }

        private void HandleGetProgramListRequest(GetProgramListRequestMessage networkMessage)
        {
            String logMsg = "Received get player program list request. Handling request...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            // A null list gets an error reply; an empty array is still sent as a normal response.
            ProgramStruct[] programList = ProgramListHelper.GetPlayerProgramList();

            if (programList != null)
            {
                SendGetProgramListResponse(programList);
            }
            else
            {
                SendErrorMessage("ProgramList coudn't be build.");
            }
        }

        /// <summary>
        /// Sent by the client when it ends the session; the reset makes the server ready for the
        /// next client.
        /// </summary>
        private void HandleCloseConnection(CloseConnectionMessage networkMessage)
        {
            String logMsg = "Communication finished, resetting server...";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            ResetServer();
        }

        /// <summary>
        /// Prefers the message of an attached exception over the plain text. Errors from the client
        /// are only logged, with no reply.
        /// </summary>
        private void HandleErrorMessage(ErrorMessage networkMessage)
        {
            string errorMessage = string.Empty;
            if (networkMessage.GetException != null)
            {
                errorMessage = networkMessage.GetException.Message;
            }
            else
            {
                errorMessage = networkMessage.GetErrorMessage;
            }

            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, errorMessage);
        }

        /// <summary>
        /// Always resets, even though the message never passed the player ID check.
        /// </summary>
        private void HandleLostConnectionMessage(LostConnectionMessage networkMessage)
        {
            String logMsg = "Lost connection to client!";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, logMsg);

            ResetServer();
        }

        #endregion

        #region ExternalResponds

        /// <summary>
        /// Replies are sent on the current connection; SendMessageCallback handles their completion
        /// and any send error.
        /// </summary>
        private void SendVolumeResponse(int volume)
        {
            String logMsg = "Sending current volume: " + volume;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            VolumeResponseMessage message = new VolumeResponseMessage(_playerID, volume);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }


        private void SendIsPresentationRunningResponse(bool isRunning)
        {
            String logMsg = "Sending currently played presentation status: " + isRunning;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            IsPresentationRunningResponseMessage message = new IsPresentationRunningResponseMessage(_playerID, isRunning);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }

        private void SendCurrentPresentationResponse(String programName, String rootSceneName)
        {
            String logMsg = "Sending current played presentation: " + programName;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            CurrentPresentationResponseMessage message = new CurrentPresentationResponseMessage(_playerID, programName, rootSceneName);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }

        /// <summary>
        /// Logs the count before sending; callers pass the whole array, so the params form is not
        /// expanded here.
        /// </summary>
        private void SendGetProgramListResponse(params ProgramStruct[] programs)
        {
            String logMsg = "Sendung program list. Count: " + programs.Length;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            GetProgramListResponseMessage message = new GetProgramListResponseMessage(_playerID, programs);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }

        /// <summary>
        /// Generic acknowledgement used by handlers whose action has no data to return.
        /// </summary>
        private void SendMessageReceivedResponse()
        {
            String logMsg = "Sending default response.";
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            MessageReceivedResponseMessage message = new MessageReceivedResponseMessage(_playerID);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }

        /// <summary>
        /// Names and values are paired by position after splitting on semicolons, e.g. "a;b" and
        /// "1;2" give {a: "1", b: "2"}, and the values stay strings. "a;b" with "1" gives an error
        /// reply instead.
        /// </summary>
        private void SendGetVariableResponse(String variableNames, String variableValues)
        {
            String[] variableNamesArray = variableNames.Split(new char[] { ';' });
            String[] variableValuesArray = variableValues.Split(new char[] { ';' });

            if (variableNamesArray.Length == variableValuesArray.Length)
            {
                String logMsg = "Sending values of the requested parameters.";
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);


                Dictionary<String, System.Object> variableValuePairs = new Dictionary<String, System.Object>();

                for (int i = 0; i < variableNamesArray.Length; i++)
                {
                    // Dictionary.Add throws on a repeated name, so "a;a" with "1;2" does not reach
                    // the send.
                    variableValuePairs.Add(variableNamesArray[i], variableValuesArray[i]);
                }

                VariableResponseMessage message = new VariableResponseMessage(_playerID, variableValuePairs);
                _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
            }
            else
            {
                SendErrorMessage("Count of variable names and variable values aren't equal.");
            }
        }

        /// <summary>
        /// The player state is read when the response is built, so it reflects the moment of
        /// sending.
        /// </summary>
        private void SendPlayerStatusResponse()
        {
            PlayerStatus.PlayerState currentPlayerStatus = PlayerStatus.GetPlayerState();

            String logMsg = "Sending player stauts response. Current player status is: " + currentPlayerStatus;
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, logMsg);

            PlayerStatusResponseMessage message = new PlayerStatusResponseMessage(_playerID, currentPlayerStatus);
            _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send message and set send message callback
        }

        #region Errors

        /// <summary>
        /// Public so other code can report errors to the client; while disconnected the error is
        /// dropped without logging.
        /// </summary>
        public void SendErrorMessage(String errorMessage)
        {
            if (_isConnected)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, "PlayerCommunicationError: " + errorMessage);

                ErrorMessage message = new ErrorMessage(_playerID, errorMessage);
                _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send error message and set send message callback
            }
        }

        /// <summary>
        /// Sends the exception itself inside the error message; like the string form, it does
        /// nothing while disconnected.
        /// </summary>
        public void SendErrorMessage(Exception exception)
        {
            if (_isConnected)
            {
                LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, "PlayerCommunicationError: " + exception.Message);

                ErrorMessage message = new ErrorMessage(_playerID, exception);
                _playerCommunication.BeginSendObject(message, _sendMessageCallback, _playerCommunication); //Start send error message and set send message callback
            }
        }

        #endregion

        #endregion

        #region Callbacks

        /// <summary>
        /// Passed to CommandManager.RequestPlayerVolume; each call sends one volume response on the
        /// current connection.
        /// </summary>
        public void VolumeRequestCallback(int volume)
        {
            SendVolumeResponse(volume);
        }

        /// <summary>
        /// Passed to CommandManager.RequestPlayerVariables with the semicolon-joined names; the
        /// returned strings are paired in SendGetVariableResponse.
        /// </summary>
        public void VariableRequestCallback(String variableNames, String variableValues)
        {
            SendGetVariableResponse(variableNames, variableValues);
        }

        #endregion

        #endregion

        /// <summary>
        /// IO and disposed-object exceptions are logged as a client disconnect, any other exception
        /// with its own message; either way the server is reset and listens again.
        /// </summary>
        private void ErrorHandling(Exception exception)
        {
            string errorMessage = string.Empty;
            if (exception is IOException || exception is ObjectDisposedException)
            {
                errorMessage = "Client disconneted from host.";
            }
            else
            {
                errorMessage = exception.Message;
            }

            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Error, errorMessage);

            ResetServer();
        }
    }
}
