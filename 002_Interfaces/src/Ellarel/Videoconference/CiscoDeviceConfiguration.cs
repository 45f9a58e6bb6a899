/*
 * Inspector-set IP address, username and password for one Cisco device; CiscoSXTwentyControl
 * builds its HttpHelper from this component when Initialize is called.
 */
namespace Ellarel.Videoconference
{
    using UnityEngine;

    public class CiscoDeviceConfiguration : MonoBehaviour
    {
        [Header("Cisco device configuration:")]
        [Tooltip("The ip address of the addressed device")]
        public string IpAddress;

        [Tooltip("The username to access the addressed device")]
        public string Username = "admin";

        [Tooltip("The password to access the addressed device")]
        public string Password;
    }
}
