namespace Ellarel.Videoconference
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Codec control surface: implemented by CiscoSXTwentyControl and forwarded by
    /// GenericDeviceController. Every command runs asynchronously and reports to onFinish.
    /// </summary>
    public interface CiscoDeviceAPI
    {
        void Initialize(CiscoDeviceConfiguration deviceConfiguration);
        void BeginHttpSession();
        void CloseHttpSession();

        void AudioVolumeMute(Action<ResponseDTO> onFinish = null);
        void AudioVolumeUnmute(Action<ResponseDTO> onFinish = null);
        void AutoFocus(Action<ResponseDTO> onFinish = null);
        void BrightnessModeAutoCamera(Action<ResponseDTO> onFinish = null);
        void DeleteCallHistoryEntry(int callHistoryEntryID, Action<ResponseDTO> onFinish = null);
        void GetCallHistory(Action<ResponseDTO> onFinish, CallHistoryFilterTypes callHistoryFilterType = CallHistoryFilterTypes.All);
        void MicrophoneMute(Action<ResponseDTO> onFinish = null);
        void MicrophoneUnmute(Action<ResponseDTO> onFinish = null);
        void MoveCameraTo(Vector2 cameraPosition, Action<ResponseDTO> onFinish = null);
        void PhonebookSearch(Action<ResponseDTO> onFinish);
        void SendDtmf(string dtmfSignal, Action<ResponseDTO> onFinish = null);
        void SetAudioVolume(int volume, Action<ResponseDTO> onFinish = null);
        void SetBrightnessCamera(int brightness, Action<ResponseDTO> onFinish = null);
        void SetCameraActiveMode(CameraActiveMode cameraActivationMode, Action<ResponseDTO> onFinish = null);
        void SetFinishActiveCall(int callID, Action<ResponseDTO> onFinish = null);
        void SetFocusCamera(int focus, Action<ResponseDTO> onFinish = null);
        void SetMenuLanguage(Locale languageKey, Action<ResponseDTO> onFinish = null);
        void SetOutgoingCall(string numberToCall, Action<ResponseDTO> onFinish = null);
        void SetPiPPositionOnScreen(PiPPositionTypes piPPosition, Action<ResponseDTO> onFinish = null);
        void SetPresentationSource(int presentationSourceValue, Action<ResponseDTO> onFinish = null);
        void SetVideoInputSourceType(VideoInputSourceTypes videoInputSourceType, int connectorId, Action<ResponseDTO> onFinish = null);
        void SetZoomCamera(int zoom, Action<ResponseDTO> onFinish = null);
        void StandbyOffCommand(Action<ResponseDTO> onFinish = null);
        void StandbyOnCommand(Action<ResponseDTO> onFinish = null);
        void StartPresentation(SendingMode mode = SendingMode.LocalRemote, int presentationSourceConnectorId = 1, Action<ResponseDTO> onFinish = null);
        void StopPresentation(Action<ResponseDTO> onFinish = null);
    }

    /// <summary>
    /// Switcher control surface (raw TCP through TelnetControl).
    /// </summary>
    public interface ExtronDeviceAPI
    {
    }

    /// <summary>
    /// Marker for a component that controls a whole videoconference room.
    /// </summary>
    public interface VideoconferencingAPI
    {
    }

    // The enum names are sent to the codec with ToString(), so they are spelled as the codec's values.

    /// <summary>Menu language of the codec.</summary>
    public enum Locale { English, German }

    /// <summary>Selfview mode.</summary>
    public enum CameraActiveMode { On, Off }

    /// <summary>Position of the selfview picture.</summary>
    public enum PiPPositionTypes { LowerLeft, CenterLeft, UpperLeft, LowerRight, CenterRight, UpperRight, UpperCenter }

    /// <summary>Where a presentation is shown.</summary>
    public enum SendingMode { LocalRemote, LocalOnly }

    /// <summary>Kind of a video input connector.</summary>
    public enum VideoInputSourceTypes { other, camera, PC, mediaplayer, document_camera, whiteboard }

    /// <summary>Filter of the call history list.</summary>
    public enum CallHistoryFilterTypes { All, Missed, Placed, Received }

    /// <summary>Direction of a step move of the camera.</summary>
    public enum MoveCameraDirection { Up, Down, Left, Right }
}
