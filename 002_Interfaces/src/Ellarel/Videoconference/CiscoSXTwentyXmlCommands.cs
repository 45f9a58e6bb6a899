/*
 * Holds the XML bodies that CiscoSXTwentyControl posts to the device's putxml endpoint, one string
 * per operation. Each is a string.Format template: DoHttpPostStatement escapes every parameter
 * with SecurityElement.Escape and substitutes the results for {0} and {1}. A template's highest
 * placeholder index must therefore stay below the number of parameters its caller passes, or
 * string.Format throws FormatException. The camera templates always address camera 1.
 */
namespace Ellarel.Videoconference
{
    /// <summary>
    /// For example, SetBrightnessCamera(40) clamps the value to 31. It then posts
    /// BrightnessModeCommand with Manual, followed by BrightnessSetCommand with 31, in one
    /// coroutine that waits for the first request. Only the second request reports to onFinish.
    /// </summary>
    public static class CiscoSXTwentyXmlCommands
    {
        /// x is horizontal parameters from -57 to 57 and y is vertical parameters from -24 to 24.
        public static string MoveCameraCommand =
            "<Command>" +
                "<Camera>" +
                    "<PositionSet command =\"True\">" +
                        "<CameraId>1</CameraId>" +
                        "<Pan>{0}</Pan>" +
                        "<Tilt>{1}</Tilt>" +
                    "</PositionSet>" +
                "</Camera>" +
            "</Command>";

        /// parameter one can be Auto or Manual.
        public static string BrightnessModeCommand =
            "<Configuration>" +
                "<Cameras>" +
                    "<Camera item=\"1\">" +
                        "<Brightness>" +
                             " <Mode>{0}</Mode>" +
                        "</Brightness>" +
                    "</Camera>" +
                "</Cameras>" +
            "</Configuration>";

        /// parameter one can be between 1-31
        public static string BrightnessSetCommand =
            "<Configuration>" +
                "<Cameras>" +
                    "<Camera item=\"1\">" +
                        "<Brightness>" +
                             " <DefaultLevel >{0}</DefaultLevel >" +
                        "</Brightness>" +
                    "</Camera>" +
                "</Cameras>" +
            "</Configuration>"; 

        /// <summary>
        /// This template has no placeholder and MicrophoneMute passes no parameters, so
        /// string.Format returns the text unchanged; the same holds for every template here without
        /// braces.
        /// </summary>
        public static string MicrophoneMute = 
            "<Command>" +
                "<Audio>" +
                    "<Microphones>" +
                        "<Mute command =\"True\"></Mute>" +
                    "</Microphones>" +
                "</Audio>" +
            "</Command>";

        /// <summary>
        /// Differs from MicrophoneMute only in the Unmute element.
        /// </summary>
        public static string MicrophoneUnmute = 
            "<Command>" +
                "<Audio>" +
                    "<Microphones>" +
                        "<Unmute command =\"True\"></Unmute>" +
                    "</Microphones>" +
                "</Audio>" +
            "</Command>";

        /// <summary>
        /// {0} receives the volume integer exactly as SetAudioVolume passes it, with no clamping in
        /// the control, unlike brightness and focus.
        /// </summary>
        public static string SetAudioVolume = 
            "<Command>" +
                "<Audio>" +
                    "<Volume>" +
                        "<Set command =\"True\">" +
                            "<Level>{0}</Level>" +
                        "</Set>" +
                    "</Volume>" +
                "</Audio>" +
            "</Command>";

        /// <summary>
        /// Mutes under the Volume element rather than Microphones, which keeps it separate from
        /// MicrophoneMute.
        /// </summary>
        public static string AudioVolumeMute = 
            "<Command>" +
                "<Audio>" +
                    "<Volume>" +
                        "<Mute command =\"True\"></Mute>" +
                    "</Volume>" +
                "</Audio>" +
            "</Command>";

        /// <summary>
        /// Counterpart of AudioVolumeMute with the Unmute element; it takes no parameters.
        /// </summary>
        public static string AudioVolumeUnmute = 
            "<Command>" +
                "<Audio>" +
                    "<Volume>" +
                        "<Unmute command =\"True\"></Unmute>" +
                    "</Volume>" +
                "</Audio>" +
            "</Command>";

        /// <summary>
        /// {0} receives the PiPPositionTypes member name from ToString, so renaming a member
        /// changes the text sent to the device.
        /// </summary>
        public static string SetPiPPosition =
            "<Command>" +
                "<Video>" +
                    "<Selfview>" +
                        "<Set>" +
                            "<PIPPosition>{0}</PIPPosition>" +
                        "</Set>" +
                    "</Selfview>" +
                "</Video>" +
            "</Command>";

        /// <summary>
        /// Takes no parameter; AutoFocus posts it unchanged.
        /// </summary>
        public static string FocusCameraModeCommand =
            "<Command>" +
                "<Camera>" +
                    "<TriggerAutofocus command =\"True\">" +
                        "<CameraId>1</CameraId>" +
                    "</TriggerAutofocus>" +
                "</Camera>" +
            "</Command>";

        /// <summary>
        /// {0} is the focus after SetFocusCamera clamps it to 0 through 65535, so -5 is sent as 0
        /// and 70000 as 65535.
        /// </summary>
        public static string FocusCameraSetCommand =
            "<Command>" +
                "<Camera>" +
                    "<PositionSet command =\"True\">" +
                        "<CameraId>1</CameraId>" +
                        "<Focus>{0}</Focus>" +
                    "</PositionSet>" +
                "</Camera>" +
            "</Command>";

        /// <summary>
        /// {0} is the zoom integer from SetZoomCamera, passed without clamping.
        /// </summary>
        public static string ZoomCameraCommand = 
            "<Command>" +
                "<Camera>" +
                    "<PositionSet command =\"True\">" +
                        "<CameraId>1</CameraId>" +
                        "<Zoom>{0}</Zoom>" +
                    "</PositionSet>" +
                "</Camera>" +
            "</Command>";

        /// <summary>
        /// {1}, the connector id, sits inside an attribute and {0}, the VideoInputSourceTypes name,
        /// is element text; SetVideoInputSourceType(PC, 2) yields Connector item="2" containing PC.
        /// </summary>
        public static string VideoInputSourceTypeCommand =
            "<Configuration>" +
                "<Video item=\"1\">" +
                    "<Input item=\"1\">" +
                        "<Connector item=\"{1}\">" +
                            "<InputSourceType item=\"1\">{0}</InputSourceType>" +
                        "</Connector>" +
                    "</Input>" +
                "</Video>" +
            "</Configuration>";

        /// <summary>
        /// {0} is the Locale member name from ToString.
        /// </summary>
        public static string MenuLanguageCommand =
            "<Configuration>" +
                "<UserInterface>" +
                    "<Language item=\"1\">{0}</Language>" +
                "</UserInterface>" +
            "</Configuration>";

        /// <summary>
        /// {0} is the caller's DTMF string after escaping, so a character such as &lt; arrives as
        /// &amp;lt; inside DTMFString.
        /// </summary>
        public static string DtmfSendCommand =
            "<Command>" +
                "<Call>" +
                    "<DTMFSend command =\"True\">" +
                        "<DTMFString>{0}</DTMFString>" +
                    "</DTMFSend>" +
                "</Call>" +
            "</Command>";

        /// <summary>
        /// {0} is the number to dial, escaped the same way as the DTMF string.
        /// </summary>
        public static string OutgoingCallCommand = 
            "<Command>" +
                "<Dial command =\"True\">" +
                    "<Number item=\"1\">{0}</Number>" +
                "</Dial>" +
            "</Command>";

        /// <summary>
        /// {0} is the source number from SetPresentationSource, which defaults to 1.
        /// </summary>
        public static string PresentationSourcesCommand =
            "<Configuration>" +
                "<Video>" +
                    "<Presentation>" +
                        "<DefaultSource>{0}</DefaultSource>" +
                    "</Presentation>" +
                "</Video>" +
            "</Configuration>";

        /// <summary>
        /// The caller passes the sending mode first and the connector id second, so {1} fills
        /// PresentationSource and {0} fills SendingMode. StartPresentation() with its defaults
        /// yields source 1 and LocalRemote.
        /// </summary>
        public static string PresentationStartCommand = 
            "<Command>" +
                "<Presentation>" +
                    "<Start command =\"True\">" +
                        "<PresentationSource>{1}</PresentationSource>" +
                        "<SendingMode>{0}</SendingMode>" +
                    "</Start>" +
                "</Presentation>" +
            "</Command>";

        public static string PresentationStopCommand =
            "<Command>" +
                "<Presentation>" +
                    "<Stop command =\"True\"></Stop>" +
                "</Presentation>" +
            "</Command>";
        /// <summary>
        /// {0} is the CameraActiveMode member name, written into the Selfview Mode element.
        /// </summary>
        public static string CameraActiveMode =
            "<Command>" +
                "<Video>" +
                    "<Selfview>" +
                        "<Set command =\"True\">" +
                            "<Mode>{0}</Mode>" +
                        "</Set>" +
                    "</Selfview>" +
                "</Video>" +
            "</Command>";

        /// <summary>
        /// {0} is the call id from SetFinishActiveCall as a decimal string.
        /// </summary>
        public static string FinishActiveCall = 
            "<Command>" +
                "<Call>" +
                    "<Disconnect>" +
                        "<CallId>{0}</CallId>" +
                    "</Disconnect>" +
                "</Call>" +
            "</Command>";

        /// <summary>
        /// Has no placeholders; PhonebookSearch takes a required callback, the only way the
        /// response reaches its caller.
        /// </summary>
        public static string OpenPhoneBookCommand = 
            "<Command>" +
                "<Phonebook>" +
                    "<Search item=\"1\">" +
                    "</Search>" +
                "</Phonebook>" +
            "</Command>";

        /// <summary>
        /// {0} is the CallHistoryFilterTypes member name, All when GetCallHistory gets no filter.
        /// </summary>
        public static string GetCallHistoryCommand = 
            "<Command>" +
                "<CallHistory>" +
                    "<Get>" +
                        "<Filter item=\"1\">{0}</Filter>" +
                    "</Get>" +
                "</CallHistory>" +
            "</Command>";

        /// <summary>
        /// {0} is the entry id from DeleteCallHistoryEntry; the deeper source indentation adds
        /// nothing to the sent text.
        /// </summary>
        public static string DeleteCallHistoryCommand = 
            "<Command>" +
                    "<CallHistory>" +
                        "<DeleteEntry>" +
                            "<CallHistoryId item=\"1\">{0}</CallHistoryId>" +
                        "</DeleteEntry>" +
                    "</CallHistory>" +
                "</Command>";

        public static string StandbyOnCommand = 
            "<Command>" +
                "<Standby>" +
                    "<Activate command =\"True\"></Activate>" +
                "</Standby>" +
            "</Command>";

        /// <summary>
        /// Counterpart of StandbyOnCommand using Deactivate; it takes no parameters.
        /// </summary>
        public static string StandbyOffCommand = 
            "<Command>" +
                "<Standby>" +
                    "<Deactivate command =\"True\"></Deactivate>" +
                "</Standby>" +
            "</Command>";


    }
}
