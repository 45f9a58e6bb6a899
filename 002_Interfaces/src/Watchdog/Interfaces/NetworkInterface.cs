using System;
using System.IO;
using UnityEngine;
using Watchdog.Commands;

namespace Watchdog.Interfaces
{
    /// <summary>
    /// The link between the player and the watchdog over the engine's legacy networking: one
    /// component on each side, on the GameObject that holds the NetworkView (Guard in the watchdog,
    /// the player's WatchdogController). The watchdog is the server. The RPCs it sends for the
    /// server are relayed from here to the player; the player's replies fill the statics that the
    /// watchdog's request commands wait for.
    /// </summary>
    public class NetworkInterface : MonoBehaviour
    {
        /// <summary>
        /// Port of the link, config "WatchdogPort" (default 25000), on both sides.
        /// </summary>
        private int Port
        {
            get { return ConfigManager.Instance.HasProperty("WatchdogPort") ? ConfigManager.Instance.GetInt("WatchdogPort") : 25000; }
        }

        private NetworkView View
        {
            get { return GetComponent<NetworkView>() ?? gameObject.AddComponent<NetworkView>(); }
        }

        private WatchdogController Controller
        {
            get { return GetComponent<WatchdogController>(); }
        }

        /// <summary>
        /// Watchdog side: opens the link for one player.
        /// </summary>
        public void StartServer()
        {
            NetworkConnectionError result = Network.InitializeServer(1, Port, false);
            if (result != NetworkConnectionError.NoError)
            {
                Debug.LogError("Watchdog link not opened: " + result);
            }
        }

        /// <summary>
        /// Player side: connects to the watchdog on this machine.
        /// </summary>
        public void ConnectToServer()
        {
            if (GetComponent<NetworkView>() == null)
            {
                gameObject.AddComponent<NetworkView>();
            }
            NetworkConnectionError result = Network.Connect("127.0.0.1", Port);
            if (result != NetworkConnectionError.NoError)
            {
                Debug.LogError("Watchdog link not connected: " + result);
            }
        }

        /// <summary>
        /// Watchdog side: asks the player for its status.
        /// </summary>
        public void CheckPlayerStatus()
        {
            View.RPC("RequestingPlayerStatusRPC", RPCMode.All);
        }

        /// <summary>
        /// Player side: reports an error to the watchdog.
        /// </summary>
        public void SendErrorMessage(PlayerErrorMessage message)
        {
            if (Network.isClient)
            {
                View.RPC("PlayerErrorRPC", RPCMode.Server, (int)message.Error, message.ErrorMessage, message.ErrorInformation);
            }
        }

        /// <summary>
        /// Player side: reports a change of the player status.
        /// </summary>
        public void Client_SendPlayerStatus(string oldPlayerState, string newPlayerState)
        {
            if (Network.isClient)
            {
                View.RPC("PlayerStatusRPC", RPCMode.Server, oldPlayerState, newPlayerState);
            }
        }

        #region connection messages
        private void OnPlayerConnected(NetworkPlayer player)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Player connected.");
            Guard.GetInstance().PlayerIsConnected();
        }

        private void OnPlayerDisconnected(NetworkPlayer player)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Warning, "Player disconnected.");
            Guard.GetInstance().PlayerIsDisconnected();
        }

        private void OnConnectedToServer()
        {
            Debug.Log("Connected to the watchdog");
            Client_SendPlayerStatus(PlayerStatus.PlayerState.NONE.ToString(), PlayerStatus.GetPlayerState().ToString());
        }

        private void OnFailedToConnect(NetworkConnectionError error)
        {
            Debug.LogError("Watchdog link not connected: " + error);
        }
        #endregion

        #region watchdog to player
        [RPC]
        private void StopProgrammRPC(int level)
        {
            if (Network.isServer) View.RPC("StopProgrammRPC", RPCMode.Others, level);
            else Controller.Stop(level);
        }

        /// <summary>
        /// The watchdog names the program folder as a path of its own; the player gets it as a
        /// file URL so that it is not read relative to Assets.
        /// </summary>
        [RPC]
        private void SwitchProgrammRPC(string rootScene, string programDirectory)
        {
            if (Network.isServer) View.RPC("SwitchProgrammRPC", RPCMode.Others, rootScene, programDirectory);
            else Controller.SwitchProgrammWDC(rootScene, new Uri(Path.GetFullPath(programDirectory)).AbsoluteUri);
        }

        [RPC]
        private void PlayProgramRPC()
        {
            if (Network.isServer) View.RPC("PlayProgramRPC", RPCMode.Others);
            else Controller.Play();
        }

        [RPC]
        private void UpdateProgrammRPC(string updateList)
        {
            if (Network.isServer) View.RPC("UpdateProgrammRPC", RPCMode.Others, updateList);
            else Controller.UpdateProgrammWDC(updateList);
        }

        /// <summary>
        /// The program is the folder the player plays from, less the "_" of the play copy.
        /// </summary>
        [RPC]
        private void RequestCurrentProgramRPC()
        {
            if (Network.isServer) return;
            string program = Path.GetFileName(ConfigManager.Instance.GetString("externalPath").TrimEnd('/')).TrimStart('_');
            View.RPC("CurrentProgramRPC", RPCMode.Server, program, ConfigManager.Instance.GetString("rootPlaylist"));
        }

        [RPC]
        private void RequestPlayerVolumeRPC()
        {
            if (!Network.isServer) View.RPC("PlayerVolumeRPC", RPCMode.Server, Controller.GetVolume());
        }

        [RPC]
        private void RequestPlayerVariablesRPC(string variableNames)
        {
            if (!Network.isServer) View.RPC("PlayerVariablesRPC", RPCMode.Server, variableNames, Controller.GetVariableValues(variableNames));
        }

        [RPC]
        private void RequestingPlayerShutdownRPC()
        {
            if (!Network.isServer) Application.Quit();
        }

        [RPC]
        private void RequestingPlayerStatusRPC()
        {
            string state = PlayerStatus.GetPlayerState().ToString();
            if (!Network.isServer) Client_SendPlayerStatus(state, state);
        }

        [RPC]
        private void ReceiveingPlayerCommandRPC(string command)
        {
            if (!Network.isServer) Controller.PublishCommunicationEvent(command);
        }

        [RPC]
        private void SetPlayerMuteRPC(bool mute)
        {
            if (!Network.isServer) Controller.Setmute(mute);
        }

        [RPC]
        private void SetPlayerVolumeRPC(int volume)
        {
            if (!Network.isServer) Controller.SetVolume(volume);
        }
        #endregion

        #region player to watchdog
        [RPC]
        private void CurrentProgramRPC(string programName, string rootPlaylist)
        {
            CommandRequestCurrentProgram.ProgramName = programName;
            CommandRequestCurrentProgram.RootPlaylist = rootPlaylist;
        }

        [RPC]
        private void PlayerVolumeRPC(int volume)
        {
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Player volume: " + volume);
            CommandRequestPlayerVolume.Volume = volume;
        }

        [RPC]
        private void PlayerVariablesRPC(string variableNames, string variableValues)
        {
            CommandRequestPlayerVariables.VariableNames = variableNames;
            CommandRequestPlayerVariables.VariableValues = variableValues;
        }

        [RPC]
        private void PlayerErrorRPC(int errorType, string errorMessage, string errorInformation)
        {
            Guard.GetInstance().ErrorReceived(errorType, errorMessage, errorInformation);
        }

        [RPC]
        private void PlayerStatusRPC(string oldPlayerState, string newPlayerState)
        {
            PlayerStatus.PlayerState oldState = (PlayerStatus.PlayerState)Enum.Parse(typeof(PlayerStatus.PlayerState), oldPlayerState);
            PlayerStatus.PlayerState newState = (PlayerStatus.PlayerState)Enum.Parse(typeof(PlayerStatus.PlayerState), newPlayerState);
            LoggingHandler.AddLogEntry(LoggingEntry.EntryType.Info, "Player status: " + newState);
            PlayerStatus.SetPlayerStatus(newState);
            Guard.GetInstance().HandleNewPlayerStatus(oldState, newState);
        }
        #endregion
    }
}
