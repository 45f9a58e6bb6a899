using UnityEngine;

namespace Watchdog.Interfaces
{
    /// <summary>
    /// The link between the player and the watchdog: one component on each side. The player
    /// reports its errors through it.
    /// </summary>
    public class NetworkInterface : MonoBehaviour
    {
        public void SendErrorMessage(PlayerErrorMessage message)
        {
            Debug.LogError("To watchdog: " + message.Error + ": " + message.ErrorMessage + " " + message.ErrorInformation);
        }

        /// <summary>
        /// Port of the link, config "WatchdogPort" (default 25000), on both sides.
        /// </summary>
        private int Port
        {
            get { return ConfigManager.Instance.HasProperty("WatchdogPort") ? ConfigManager.Instance.GetInt("WatchdogPort") : 25000; }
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
            NetworkView view = GetComponent<NetworkView>();
            if (view != null)
            {
                view.RPC("RequestingPlayerStatusRPC", RPCMode.All);
            }
        }

        /// <summary>
        /// Player side: reports a change of the player status.
        /// </summary>
        public void Client_SendPlayerStatus(string oldPlayerState, string newPlayerState)
        {
            Debug.Log("To watchdog: player status " + oldPlayerState + " -> " + newPlayerState);
        }
    }
}
