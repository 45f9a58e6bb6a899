/*
 * Gives lazy, process-wide access to one device-controller component already placed in the Unity
 * scene. The first successful read of Instance finds that component and keeps it alive across
 * scene loads. It then copies connection settings from ConfigManager into the controller's two
 * configuration components and opens the second device's connection. Later reads return the cached
 * object. Setup failures are logged through PlayerLogfileHandler rather than thrown.
 */
using System;
using UnityEngine;
using Cradle;
using Ellarel.Videoconference;

namespace Interfaces.EvveRoConference
{
    /// <summary>
    /// Singleton device controller. Creates a single instance of the DeviceController instead of
    /// multiple instances.
    /// </summary>
    public class SingletonDeviceController : GenericDeviceController
    {
        /// <summary>
        /// Stays null until Instance finds a scene component; GetInstance returns it as it is.
        /// </summary>
        private static SingletonDeviceController _instance;

        public SingletonDeviceController()
        {
        }
            
        public static SingletonDeviceController Instance
        {
            get
            {
                // If no component was found on an earlier read, _instance is still null and the
                // scene is searched again.
                if (_instance == null)
                {
                    _instance = InstantiateSingleton();
                }
                return _instance;
            }
        }
            
           
            
        private static SingletonDeviceController InstantiateSingleton()
        {
            // FindObjectOfType only sees active objects, so a disabled controller counts as
            // absent.
            SingletonDeviceController deviceController = FindObjectOfType<SingletonDeviceController>();
            if (deviceController != null)
            {
                // Marks the whole GameObject to survive scene changes, so the cached reference
                // stays valid.
                DontDestroyOnLoad(deviceController.gameObject);
                try
                {

                    // GetComponent returns null when a configuration component is missing. The
                    // resulting exception lands in the catch below, and later settings are not
                    // applied.
                    CiscoDeviceConfiguration cred = deviceController.GetComponent<CiscoDeviceConfiguration>();

                    cred.IpAddress = ConfigManager.Instance.GetString("CiscoIpAddress");
                    cred.Username = ConfigManager.Instance.GetString("CiscoUserName");
                    cred.Password = ConfigManager.Instance.GetString("CiscoPassword");

                    ExtronDeviceConfiguration extronCred = deviceController.GetComponent<ExtronDeviceConfiguration>();
                    extronCred.IpAddress = ConfigManager.Instance.GetString("ExtronIpAddress");
                    extronCred.Port = ConfigManager.Instance.GetInt("ExtronPort");
                    // Runs only after both components are filled; an exception in any earlier step
                    // skips it.
                    deviceController.ConnectExtron();
                }
                catch (Exception e)
                {
                    PlayerLogfileHandler.Instance.LogError("Could not setup WellaRa Device Controller: " + e.Message, typeof(SingletonDeviceController).Name);
                }
            }
            else
            {
                PlayerLogfileHandler.Instance.LogError("No active SingletonDeviceController Monobehavior in Scene.", typeof(SingletonDeviceController).Name);
            }
            // The controller is returned and cached even when setup failed, so Instance does not
            // retry configuration.
            return deviceController;
        }

        public static SingletonDeviceController GetInstance()
        {
            // Does not search the scene, so it returns null until Instance has found a controller.
            return _instance;

        }
    }
}
