/*
 * Switches what the conference presents. The constructor maps input 1 to the camera and input 2 to
 * the PC. The share commands turn the camera on or off and start or stop a presentation of one of
 * those inputs. SelectSource looks up a source by name in the backend's source list and sends a
 * switch command built from its id. Each command invokes its callback right after issuing its
 * device calls, none of which is given a completion handler.
 */
using System;
using Ellarel.Videoconference;
using UnityEngine;

namespace Interfaces.EvveRoConference
{
    class ScreenSharing : WellaRaInterface
    {
        #region variables

        /// <summary>
        /// Building blocks for the text command that SelectSource assembles.
        /// </summary>
        const string ASCII_ESCAPE = "\u001b";
        const string ASCII_RETURN = "\r";
        const string ASCII_RETURN_LINEFEED = "\r\n";
        const string ASCII_BANG = "!";
        const string ASCII_PROCENT = "%";
        const string ASCII_STAR = "*";

        const string FIRST_OUTPUT = "1";



        #endregion

        #region constructor
        
        public ScreenSharing()
        {
            Init();
            _ClassName = typeof(ScreenSharing).Name;

            // Runs for every new ScreenSharing, so each construction re-sends both mappings.
            // Inputs 1 and 2 here are the numbers passed to StartPresentation below.
            _api.SetVideoInputSourceType(VideoInputSourceTypes.camera, 1, null);
            _api.SetVideoInputSourceType(VideoInputSourceTypes.PC, 2, null);
        }

        #endregion

        #region Commands
        public void ShareCamera (object callback, object errorHandlingParameters)
        {

            SetErrorHandlingParameters (errorHandlingParameters);
            _CallbackMethod = ConvertCallback (callback);

            // Set Camera to ON
            _api.SetCameraActiveMode(CameraActiveMode.On, null);
            // Input 1, the camera per the constructor, is sent to both the local and remote sides.
            _api.StartPresentation(SendingMode.LocalRemote,1, null);
            
           


            _CallbackMethod();
        }

        public void ShareScreen(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // Set Camera to ON
            _api.SetCameraActiveMode(CameraActiveMode.On, null);
            // Same as ShareCamera but presents input 2, the PC.
            _api.StartPresentation(SendingMode.LocalRemote,2, null);

            _CallbackMethod();
        }

        public void ShareScreenLocal(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);


            // Set Camera to OFF
            _api.SetCameraActiveMode(CameraActiveMode.Off, null);
            // Input 2 is shown locally only, with the camera switched off first.
            _api.StartPresentation(SendingMode.LocalOnly,2, null);

            _CallbackMethod();
        }

        public void ShareNothing(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // The presentation is stopped before the camera is turned off.
            _api.StopPresentation(null);
            // Set Camera to OFF
            _api.SetCameraActiveMode(CameraActiveMode.Off, null); 

            _CallbackMethod();
        }

        public void SelectSource (object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            string sourcename = GetStringFromParameter("sourcename");
            // Returns the first source whose name matches exactly, or null. A missing sourcename
            // parameter looks up an empty name.
            WellaRaSource.SourceInfo info = WellaRaBackend.GetInstance.Source.GetFromSourceName(sourcename);
            // With no match nothing is sent, but the callback still runs. For sourceid 3 the sent
            // text is the escape character followed by 3*1!.
            if (info != null)
                _api.SendExtronCommand(ASCII_ESCAPE + info.sourceid.ToString() + ASCII_STAR + FIRST_OUTPUT + ASCII_BANG);

            _CallbackMethod();
        }

        #endregion

        #region eWellaRaCommand

        public string VerifyWellaRaCommand(object methodName, object parameters)
        {
            string CommandName = (string)methodName;
            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            // Accepts the four share commands and SelectSource.
            switch (CommandName)
            {
                case "ShareCamera":
                    break;
                case "ShareScreen":
                    break;
                case "ShareScreenLocal":
                    break;
                case "ShareNothing":
                    break;
                case "SelectSource":
                    break;
                default:
                    verification = HandleCommandNotKnown(CommandName);
                    break;
            }
            return verification;
        }

        #endregion
    }
}
