/*
 * Inspector-set IP address and TCP port that TelnetControl reads each time TryToConnect runs.
 */
using UnityEngine;

namespace Ellarel.Videoconference
{
    public class ExtronDeviceConfiguration : MonoBehaviour 
    {
        [Header("Extron device configuration:")]
        [Tooltip("The ip address of the addressed device")]
        public string IpAddress = "192.168.254.254";
        [Tooltip("The port of the addressed device")]
        public int Port = 10253;
    }
}
