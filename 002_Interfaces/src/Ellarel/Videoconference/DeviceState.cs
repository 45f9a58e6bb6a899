namespace Ellarel.Videoconference
{
    using System;
    using UnityEngine;
    
    /// <summary>
    /// Class for saving cisco sx20 state
    /// </summary>
    [Serializable]
    public class DeviceState
    {
        /// <summary>
        /// Toggles the camera active mode
        /// </summary>
        [Tooltip("Toggles the camera active mode")]
        public CameraActiveMode CameraActiveMode;

        /// <summary>
        /// Serialized state shown in the inspector. The ranges given below are not enforced here;
        /// only the control methods clamp brightness and focus.
        /// </summary>
        [Header("Audio configuration:")]
        /// <summary>
        /// Defines if the microphones are currently muted
        /// </summary>
        [Tooltip("Defines if the microphones are currently muted")]
        public bool MicrophonesMute = false;

        /// <summary>
        /// Defines if the audio volume is currently muted
        /// </summary>
        [Tooltip("Defines if the audio volume is currently muted")]
        public bool AudioVolumeMute = false;

        [Header("GeneralSettings:")]
        /// <summary>
        /// Toggles menu language
        /// </summary>
        [Tooltip("Toggles menu language")]
        public Locale Language;

        /// <summary>
        /// Toggles DTMF signal
        /// </summary>
        [Tooltip("Toggles DTMF signal")]
        public bool IsDTMFActive = false;

        /// <summary>
        /// Switches cameras presentation sources. Values 1 and 2
        /// </summary>
        [Tooltip("Switches cameras presentation sources. Values 1 and 2")]
        public int CurrentPresentationSource;

        /// <summary>
        /// Toggles presentation on and off.
        /// </summary>
        [Tooltip("Toggles presentation on and off.")]
        public bool IsPresentationActive = false;

        [Header("Camera configuration:")]
        /// <summary>
        /// Camera orientation step size
        /// </summary>
        [Tooltip("Camera orientation step size")]
        public int CameraOrientationStepSize = 10;

        /// <summary>
        /// Camera start position
        /// </summary>
        [Tooltip("Camera start position")]
        public Vector2 CameraBasePosition = new Vector2(0, 0);

        /// <summary>
        /// Camera zoom. Values between 0-65535 are allowed
        /// </summary>
        [Tooltip("Camera zoom. Values between 0-65535 are allowed")]
        public int CurrentZoom = 15;

        /// <summary>
        /// The brightness if in 'manual' mode. Values between 1-31 are allowed
        /// </summary>
        [Tooltip("The brightness if in 'manual' mode. Values between 1-31 are allowed")]
        public int CurrentBrightness = 15;

        /// <summary>
        /// The Focus of the camera. Values between 0-65536 are allowed
        /// </summary>
        [Tooltip("The Focus of the camera. Values between 0-65536 are allowed")]
        public int CurrentFocus = 10000;

        /// <summary>
        /// The current audio volume. Values between 0-100 are allowed
        /// </summary>
        [Tooltip("The current audio volume. Values between 0-100 are allowed")]
        public int CurrentAudioVolume = 50;

        [Header("Call Actions:")]
        /// <summary>
        /// Dial service hotline number
        /// </summary>
        [Tooltip("Dail service hotline number")]
        public string ServiceHotlineNumber = "0800123";

        /// <summary>
        /// Filter for call history
        /// </summary>
        [Tooltip("Filter for call history")]
        public CallHistoryFilterTypes CurrentCallHistoryFilterType = CallHistoryFilterTypes.All;
    }
}
