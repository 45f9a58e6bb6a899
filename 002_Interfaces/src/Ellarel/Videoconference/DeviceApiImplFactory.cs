/*
 * Adds a CiscoSXTwentyControl to the given GameObject and calls its Initialize, which begins the
 * device HTTP session at once. With a null GameObject or configuration it logs an error and
 * returns null, so callers must handle a null result.
 */
namespace Ellarel.Videoconference
{
    using UnityEngine;

    public class DeviceApiImplFactory
    {
        public CiscoDeviceAPI CreateCiscoDeviceApiOnGameObject(GameObject gameObject, CiscoDeviceConfiguration config)
        {
            CiscoDeviceAPI implementation = null;

            if (config == null || gameObject == null)
            {
                Debug.LogError("Cant create DeviceAPI implementation, no gameObject and/or config set!");
                return implementation;
            }

            implementation = gameObject.AddComponent<CiscoSXTwentyControl>();

            if (implementation != null)
            {
                implementation.Initialize(config);
            }

            return implementation;
        }
    }
}
