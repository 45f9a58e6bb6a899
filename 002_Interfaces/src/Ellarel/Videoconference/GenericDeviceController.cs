/*
 * Exposes Cisco and Extron device control through one component. Its required components put both
 * configuration components and TelnetControl on the GameObject. Awake reads them and asks
 * DeviceApiImplFactory to add and initialize a CiscoSXTwentyControl, whose HTTP session begins
 * then. Every Cisco method only forwards to that control, so none of them works before Awake has
 * run. The Extron methods go to TelnetControl, where ConnectExtron must come before
 * SendExtronCommand.
 */
using UnityEngine;
using System;

namespace Ellarel.Videoconference
{
    /// <summary>
    /// Unity adds any of these components that are missing when this one is added, so the
    /// GetComponent calls in Awake find them.
    /// </summary>
    [RequireComponent(typeof(CiscoDeviceConfiguration))]
    [RequireComponent(typeof(ExtronDeviceConfiguration))]
    [RequireComponent(typeof(TelnetControl))] 
    public class GenericDeviceController : MonoBehaviour, VideoconferencingAPI, CiscoDeviceAPI, ExtronDeviceAPI
    {
        /// <summary>
        /// Passed to the factory in Awake; afterwards the Cisco control keeps its own reference
        /// from Initialize.
        /// </summary>
        private CiscoDeviceConfiguration CiscoDeviceConfig;

        private ExtronDeviceConfiguration ExtronDeviceConfig; 

        /// <summary> Implementation of the device api interface to provide device specific functions.</summary>
        private CiscoDeviceAPI deviceApi;

        ///
        /// DeviceAPI Forwardings, this controller serves as dispatcher for deviceAPI calls
        ///
        public void AudioVolumeMute(Action<ResponseDTO> onFinish = null)
        {
            // Like every forward below, this throws NullReferenceException if the factory returned
            // null, and passes onFinish through unchanged.
            this.deviceApi.AudioVolumeMute(onFinish);
        }

        public void AudioVolumeUnmute(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.AudioVolumeUnmute(onFinish);
        }

        public void AutoFocus(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.AutoFocus(onFinish);
        }

        /// <summary>
        /// Starts another session on the control; a non-empty cookie in the response replaces the
        /// stored one.
        /// </summary>
        public void BeginHttpSession()
        {
            this.deviceApi.BeginHttpSession();
        }

        public void BrightnessModeAutoCamera(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.BrightnessModeAutoCamera(onFinish);
        }
        
        /// <summary>
        /// Posts the session end without waiting and clears the control's cookie; the control also
        /// does this itself in OnDestroy.
        /// </summary>
        public void CloseHttpSession()
        {
            this.deviceApi.CloseHttpSession();
        }

        public void DeleteCallHistoryEntry(int callHistoryEntryID, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.DeleteCallHistoryEntry(callHistoryEntryID, onFinish);
        }

        public void GetCallHistory(Action<ResponseDTO> onFinish, CallHistoryFilterTypes callHistoryFilterType = CallHistoryFilterTypes.All)
        {
            this.deviceApi.GetCallHistory(onFinish, callHistoryFilterType);
        }

        /// <summary>
        /// Re-runs the control's Initialize, which builds a new HttpHelper from the given
        /// configuration and begins another HTTP session, although Awake already initialized it
        /// through the factory.
        /// </summary>
        public void Initialize(CiscoDeviceConfiguration deviceConfiguration)
        {
            this.deviceApi.Initialize(deviceConfiguration);
        }

        public void MicrophoneMute(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.MicrophoneMute(onFinish);
        }

        public void MicrophoneUnmute(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.MicrophoneUnmute(onFinish);
        }

        /// <summary>
        /// The control rounds x and y to integers for pan and tilt, so (10.6, -3.2) is sent as 11
        /// and -3.
        /// </summary>
        public void MoveCameraTo(Vector2 cameraPosition, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.MoveCameraTo(cameraPosition, onFinish);
        }

        public void PhonebookSearch(Action<ResponseDTO> onFinish)
        {
            this.deviceApi.PhonebookSearch(onFinish);
        }

        public void SendDtmf(string dtmfSignal, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SendDtmf(dtmfSignal, onFinish);
        }

        public void SetAudioVolume(int volume, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetAudioVolume(volume, onFinish);
        }

        /// <summary>
        /// The control clamps brightness to 1 through 31 and switches the brightness mode to Manual
        /// first.
        /// </summary>
        public void SetBrightnessCamera(int brightness, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetBrightnessCamera(brightness, onFinish);
        }

        public void SetCameraActiveMode(CameraActiveMode cameraActivationMode, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetCameraActiveMode(cameraActivationMode, onFinish);
        }

        public void SetFinishActiveCall(int callID, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetFinishActiveCall(callID, onFinish);
        }

        /// <summary>
        /// The control clamps focus to 0 through 65535 before sending it.
        /// </summary>
        public void SetFocusCamera(int focus, Action<ResponseDTO> onFinish = null) 
        {
            this.deviceApi.SetFocusCamera(focus, onFinish);
        }

        public void SetMenuLanguage(Locale languageKey, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetMenuLanguage(languageKey, onFinish);
        }

        public void SetOutgoingCall(string numberToCall, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetOutgoingCall(numberToCall, onFinish);
        }

        public void SetPiPPositionOnScreen(PiPPositionTypes piPPosition, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetPiPPositionOnScreen(piPPosition, onFinish);
        }

        public void SetPresentationSource(int presentationSourceValue, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetPresentationSource(presentationSourceValue, onFinish);
        }

        /// <summary>
        /// Defaults to PC on connector 1 here; the control's own method has no defaults for these
        /// two arguments.
        /// </summary>
        public void SetVideoInputSourceType(VideoInputSourceTypes videoInputSourceType = VideoInputSourceTypes.PC, int connectorId = 1, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetVideoInputSourceType(videoInputSourceType, connectorId, onFinish);
        }

        public void SetZoomCamera(int zoom, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.SetZoomCamera(zoom, onFinish);
        }

        public void StandbyOffCommand(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.StandbyOffCommand(onFinish);
        }

        public void StandbyOnCommand(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.StandbyOnCommand(onFinish);
        }

        /// <summary>
        /// Defaults to LocalRemote on connector 1, the same defaults as the control.
        /// </summary>
        public void StartPresentation(SendingMode mode = SendingMode.LocalRemote, int presentationSourceConnectorId = 1, Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.StartPresentation(mode, presentationSourceConnectorId, onFinish);
        }

        public void StopPresentation(Action<ResponseDTO> onFinish = null)
        {
            this.deviceApi.StopPresentation(onFinish);
        }

        private void Awake()
        {
            this.CiscoDeviceConfig = GetComponent<CiscoDeviceConfiguration>();
            this.ExtronDeviceConfig = GetComponent<ExtronDeviceConfiguration>();

            // The factory adds CiscoSXTwentyControl to this same GameObject and initializes it, so
            // the HTTP session begins here.
            this.deviceApi = new DeviceApiImplFactory().CreateCiscoDeviceApiOnGameObject(this.gameObject, this.CiscoDeviceConfig);
        }

        /// <summary>
        /// TelnetControl logs an error and returns without sending if ConnectExtron has not yet
        /// created its socket.
        /// </summary>
        public void SendExtronCommand(string command)
        {
            GetComponent<TelnetControl>().Send(command);
        }
        
        /// <summary>
        /// Connects synchronously to the address and port in ExtronDeviceConfiguration, blocking
        /// the calling thread until the connection succeeds or fails.
        /// </summary>
        public void ConnectExtron()
        {
            GetComponent<TelnetControl>().TryToConnect();
        }
    }
}
