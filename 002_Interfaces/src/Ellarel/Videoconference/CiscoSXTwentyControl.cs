namespace Ellarel.Videoconference
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Sends XML commands to the codec over HTTP. Each public method starts its own coroutine, so
    /// requests are not serialized; completion order is not guaranteed.
    /// </summary>
    public class CiscoSXTwentyControl : MonoBehaviour, CiscoDeviceAPI
    {
        private CiscoDeviceConfiguration config;
        private HttpHelper http;

        public string cookie;

        /// <summary>
        /// Opens the session immediately, so commands issued before the begin response arrives go
        /// out with a null cookie.
        /// </summary>
        public void Initialize(CiscoDeviceConfiguration deviceConfiguration)
        {
            this.config = deviceConfiguration;
            this.http   = new HttpHelper(this.config);

            this.BeginHttpSession();
        }
        
        public void OnDestroy()
        {
            CloseHttpSession();
        }
        
        /// <summary>
        /// Sets the position of the camera
        /// </summary>
        /// <param name="cameraPosition"> The new position with x as horizontal and y as vertical value</param>
        public void MoveCameraTo(Vector2 cameraPosition, Action<ResponseDTO> onFinish = null)
        {
            // Pan and tilt are rounded to whole numbers, since the device takes integers. For
            // example, (12.6, -3.4) becomes Pan 13 and Tilt -3.
            StartCoroutine(this.DoHttpPostStatement(
                CiscoSXTwentyXmlCommands.MoveCameraCommand, 
                onFinish, 
                Mathf.RoundToInt(cameraPosition.x).ToString(), 
                Mathf.RoundToInt(cameraPosition.y).ToString()));
        }

        /// <summary>
        /// Sets the brightness mode auto this also enables brightness settings. <see cref="SetBrightnessCamera(int, Action{ResponseDTO})"/>
        /// </summary>
        public void BrightnessModeAutoCamera(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.BrightnessModeCommand, onFinish, "Auto"));
        }

        /// <summary>
        /// Sets the audio volume.
        /// </summary>
        public void SetAudioVolume(int volume, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(
                CiscoSXTwentyXmlCommands.SetAudioVolume, 
                onFinish,
                volume.ToString()));
        }

        /// <summary>
        /// Mutes the audio volume.
        /// </summary>
        public void AudioVolumeMute(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.AudioVolumeMute, onFinish));
        }

        /// <summary>
        /// Unmutes the audio volume.
        /// </summary>
        public void AudioVolumeUnmute(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.AudioVolumeUnmute, onFinish));
        }

        public void SetPiPPositionOnScreen(PiPPositionTypes piPPosition, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.SetPiPPosition, onFinish, piPPosition.ToString()));
        }

        /// <summary>
        /// Sets the brightness camera with value between 1-31
        /// </summary>
        /// <param name="brightness">The camera brightness.</param>
        public void SetBrightnessCamera(int brightness, Action<ResponseDTO> onFinish = null)
        {
            // Clamps to 1-31 before sending. For example, 0 becomes 1 and 40 becomes 31.
            if (brightness < 1)
            {
                brightness = 1;
            }
            if (brightness > 31)
            {
                brightness = 31;
            }

            StartCoroutine(this.SetBrightnessCameraCO(brightness.ToString(), onFinish));
        }

        /// <summary>
        /// Mode must be Manual before a level is set. Yielding on the first post makes it finish
        /// first, and only the second request reports to onFinish.
        /// </summary>
        private IEnumerator SetBrightnessCameraCO(string brightness, Action<ResponseDTO> onFinish = null)
        {
            yield return this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.BrightnessModeCommand, null, new string[1]{"Manual"});
            yield return this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.BrightnessSetCommand, onFinish, new string[1]{brightness});
        }

        /// <summary>
        /// Mutes the microphone.
        /// </summary>
        public void MicrophoneMute(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.MicrophoneMute, onFinish));
        }

        /// <summary>
        /// Unmutes the microphone.
        /// </summary>
        public void MicrophoneUnmute(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.MicrophoneUnmute, onFinish));
        }

        /// <summary>
        /// Sets the camera to autofocus
        /// </summary>
        public void AutoFocus(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.FocusCameraModeCommand, onFinish));
        }

        /// <summary>
        /// Sets the focus camera with value between 0-65535
        /// </summary>
        /// <param name="focus">The camera focus.</param>
        public void SetFocusCamera(int focus, Action<ResponseDTO> onFinish = null)
        {
            // Clamps to 0-65535. For example, -5 becomes 0 and 70000 becomes 65535.
            if (focus < 0)
            {
                focus = 0;
            }
            if (focus > 65535)
            {
                focus = 65535;
            }

            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.FocusCameraSetCommand, onFinish, focus.ToString()));
        }

        /// <summary>
        /// Sets the camera zoom.
        /// </summary>
        public void SetZoomCamera(int zoom, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(
                              CiscoSXTwentyXmlCommands.ZoomCameraCommand, 
                              onFinish,
                              zoom.ToString()));
        }

        /// <summary>
        /// Configures Video input connectors on device.
        /// </summary>
        /// <param name="videoInputSourceType">The video input source type.</param>
        /// <param name="connectorId">The connector identifier.</param>        
        public void SetVideoInputSourceType(VideoInputSourceTypes videoInputSourceType, int connectorId, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(
                CiscoSXTwentyXmlCommands.VideoInputSourceTypeCommand,
                onFinish, 
                videoInputSourceType.ToString(), 
                connectorId.ToString()));
        }

        /// <summary>
        /// Sets the menu language.
        /// </summary>
        public void SetMenuLanguage(Locale languageKey, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.MenuLanguageCommand, onFinish, languageKey.ToString()));
        }

        /// <summary>
        /// Sends a Dtmf Signal to the active call.
        /// </summary>
        public void SendDtmf(string dtmfSignal, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.DtmfSendCommand, onFinish, dtmfSignal));
        }

        /// <summary>
        /// Starts a call to the number `numberToCall`.
        /// </summary>
        public void SetOutgoingCall(string numberToCall, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.OutgoingCallCommand, onFinish, numberToCall));
        }

        /// <summary>
        /// Sets the presentation source.
        /// </summary>
        /// <param name="presentationSourceValue">The presentation source value.</param>
        public void SetPresentationSource(int presentationSourceValue = 1, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.PresentationSourcesCommand, onFinish, presentationSourceValue.ToString()));
        }

        /// <summary>
        /// Starts the presentation on given connector
        /// </summary>
        /// <param name="mode">Defines where presentation has to be shown (local, remote or both).</param>
        /// <param name="presentationSourceConnectorId">Activated presentation source 1 or 2.</param>
        public void StartPresentation(SendingMode mode = SendingMode.LocalRemote, int presentationSourceConnectorId = 1, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.PresentationStartCommand, onFinish, mode.ToString(), presentationSourceConnectorId.ToString()));
        }

        /// <summary>
        /// Stops the presentation.
        /// </summary>
        public void StopPresentation(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.PresentationStopCommand, onFinish));
        }

        /// <summary>
        /// Sets the selfview mode of the camera.
        /// </summary>
        public void SetCameraActiveMode(CameraActiveMode cameraActivationMode, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.CameraActiveMode, onFinish, cameraActivationMode.ToString()));
        }

        /// <summary>
        /// Finishes the active call identified by the given CallID
        /// </summary>
        /// <param name="callID">callID to kill</param>
        public void SetFinishActiveCall(int callID, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.FinishActiveCall, onFinish, callID.ToString()));
        }

        /// <summary>
        /// Searches the phonebook.
        /// </summary>
        public void PhonebookSearch(Action<ResponseDTO> onFinish)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.OpenPhoneBookCommand, onFinish));
        }

        /// <summary>
        /// Gets the call history and executes callback.
        /// </summary>
        public void GetCallHistory(Action<ResponseDTO> onFinish, CallHistoryFilterTypes callHistoryFilterType = CallHistoryFilterTypes.All)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.GetCallHistoryCommand, onFinish, callHistoryFilterType.ToString()));
        }

        /// <summary>
        /// Deletes the call history entry.
        /// </summary>
        /// <param name="callHistoryEntryID">The call history entry identifier.</param>
        public void DeleteCallHistoryEntry(int callHistoryEntryID, Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.DeleteCallHistoryCommand, onFinish, callHistoryEntryID.ToString()));
        }

        /// <summary>
        /// Turns on the standby command.
        /// </summary>
        public void StandbyOnCommand(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.StandbyOnCommand, onFinish));
        }

        /// <summary>
        /// Turns off the standby command.
        /// </summary>
        public void StandbyOffCommand(Action<ResponseDTO> onFinish = null)
        {
            StartCoroutine(this.DoHttpPostStatement(CiscoSXTwentyXmlCommands.StandbyOffCommand, onFinish));
        }

        /// <summary>
        /// Every parameter is XML-escaped before it goes into the template, so text such as a dial
        /// string containing "&lt;" or "&amp;" cannot break the document. The number of params must
        /// cover every {n} placeholder, or string.Format throws.
        /// </summary>
        private IEnumerator DoHttpPostStatement(string command, Action<ResponseDTO> onFinish = null, params string[] param)
        {
            var headers = new Dictionary<string, string>()
            {
                { "Authorization", this.http.GetAuthotizationHeader() },
                { "Content-Type", "text/xml" },
            };

            string[] escapedParam = new string[param.Length];
            for (int i = 0; i < param.Length; i++)
            {
                escapedParam[i] = System.Security.SecurityElement.Escape(param[i]);
            }

            string requestContent = string.Format(command, escapedParam);
            yield return this.http.HttpPost(requestContent, this.cookie, "putxml", headers, onFinish);
        }

        /// <summary>
        /// Begins the HTTP session.
        /// </summary>
        public void BeginHttpSession()
        {
            this.StartCoroutine(this.BeginHttpSessionCo());
        }

        /// <summary>
        /// Closes the HTTP session.
        /// </summary>
        public void CloseHttpSession()
        {
            // Can run from OnDestroy before Initialize, so a helper is created on demand. In that
            // case config may still be null.
            if (http == null)
                http = new HttpHelper(this.config);
            
            var headers = new Dictionary<string, string>()
            {
                { "Authorization", this.http.GetAuthotizationHeader() },
            };

            // Fire and forget, because the component is being torn down and cannot wait on a
            // coroutine. The cookie is cleared right after.
            this.http.HttpPostFireAndForget(this.http.GetAuthotizationHeader(), this.cookie, "xmlapi/session/end", headers);
            this.cookie = null;
        }

        private IEnumerator BeginHttpSessionCo()
        {
            var headers = new Dictionary<string, string>()
            {
                { "Authorization", this.http.GetAuthotizationHeader() },
            };

            yield return this.http.HttpPost(this.http.GetAuthotizationHeader(), this.cookie, "xmlapi/session/begin", headers, this.OnBeginSessionFinish);
        }

        private void OnBeginSessionFinish(ResponseDTO response)
        {
            // Keeps only the value of the session cookie. Up to two trailing ";attribute" parts
            // are cut off, then everything up to the last "=" is dropped. For example, "SID=abc;
            // Path=/; HttpOnly" becomes "abc".
            if (!string.IsNullOrEmpty(response.Cookie))
            {
                this.cookie = response.Cookie;

                int semicolonIndex = this.cookie.LastIndexOf(";");
                if (semicolonIndex > 0)
                {
                    this.cookie = this.cookie.Substring(0, this.cookie.LastIndexOf(";"));
                }

                semicolonIndex = this.cookie.LastIndexOf(";");
                if (semicolonIndex > 0)
                {
                    this.cookie = this.cookie.Substring(0, this.cookie.LastIndexOf(";"));
                }
                
                this.cookie = this.cookie.Substring(this.cookie.LastIndexOf("=") + 1);
            } 
            else if (!string.IsNullOrEmpty(response.ErrorMessage)) 
            {
                Debug.LogError("Not able to start session. Cant establish connection to " + this.config.IpAddress);
            }
        }
    }
}
