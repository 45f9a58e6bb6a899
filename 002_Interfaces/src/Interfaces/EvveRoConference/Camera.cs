using System;
using UnityEngine;
using Ellarel.Videoconference;
namespace Interfaces.EvveRoConference
{
    class Camera : WellaRaInterface
    {
        #region constructor and update
        
        public Camera()
        {
            Init();
            _ClassName = typeof(Camera).Name;
            
        }

      

        #endregion

        #region Commands

        #region Camera State
        /// <summary>
        /// Sets the state of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraState(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);


            string state = GetStringFromParameter("state");
            // An unrecognised or empty state falls back to CameraActiveMode.On.
            _api.SetCameraActiveMode(TryParseEnum<CameraActiveMode>(state, CameraActiveMode.On), null);
           

            _CallbackMethod();
        }
        /// <summary>
        /// Gets the state of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraState(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            _CallbackMethod();
        }
        #endregion

        #region Camera direction
        /// <summary>
        /// Sets the direction of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraDirection(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
                
            // Missing direction values come back as 0 from GetFloatFromParameter.
            float directionX = GetFloatFromParameter("directionX");
            float directionY = GetFloatFromParameter("directionY");
            Vector2 coordinates = new Vector2(directionX,directionY);
            _api.MoveCameraTo( coordinates, null);

            _CallbackMethod();
        }
        /// <summary>
        /// Gets the direction of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraDirection(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

                

            _CallbackMethod();
        }
        #endregion

        #region Camera Zoomlevel
        /// <summary>
        /// Sets the zoomlevel of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraZoomlevel(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            int zoomLevel = GetIntegerFromParameter("zoomlevel");

                

            // Clamps to the 0–8500 range, e.g. 9000 becomes 8500; a missing parameter gives -1 and
            // becomes 0.
            if (zoomLevel > 8500)
            {
                zoomLevel = 8500;
            }

            if (zoomLevel < 0)
            {
                zoomLevel = 0;
            }
                    
            //zoomLevel 0 - 8500
            _api.SetZoomCamera(zoomLevel, null);

            _CallbackMethod();
        }
        /// <summary>
        /// Gets the zoomlevel of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraZoomlevel(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            _CallbackMethod();
        }
        #endregion

        #region Camera Contrast
        /// <summary>
        /// Sets the contrast of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraContrast(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            int value = GetIntegerFromParameter("contrast");
            _CallbackMethod();
        }
        /// <summary>
        /// Gets the contrast of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraContrast(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            _CallbackMethod();
        }
        #endregion

        #region Camera Brightness
        /// <summary>
        /// Sets the brightness of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraBrightness(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            int value = GetIntegerFromParameter("brightness");

            // The brightness value is passed without range checks; a missing parameter sends -1.
            _api.SetBrightnessCamera(value, null);
            
            _CallbackMethod();
        }
        /// <summary>
        /// Gets the brightness of the camera.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraBrightness(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            int value = GetIntegerFromParameter("brightness");
                    

            _CallbackMethod();
        }
        #endregion
        #region Camera PiP Position

        /// <summary>
        /// Sets the camera's picture in picture view position. the local view onto the monitor.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void SetCameraPosition(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            string value = GetStringFromParameter("position");
            // An unknown or empty position falls back to CenterLeft.
            _api.SetPiPPositionOnScreen(TryParseEnum<PiPPositionTypes>(value, PiPPositionTypes.CenterLeft), null);

            _CallbackMethod();
        }
            
        /// <summary>
        /// Gets the current position of the local camera view.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="errorHandlingParameters">The error handling parameters.</param>
        public void GetCameraPosition(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            _CallbackMethod();
        }
            
        #endregion

        #endregion
        //Mandatory needed
        #region int eWellaRaCommand

        public string VerifyWellaRaCommand(object methodName, object parameters)
        {
            string CommandName = (string)methodName;

            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            switch (CommandName)
            {
                case "SetCameraState":
                case "GetCameraState":
                
                case "SetCameraDirection":
                case "GetCameraDirection":
                
                case "SetCameraZoomlevel":
                case "GetCameraZoomlevel":
                
                case "SetCameraContrast":
                case "GetCameraContrast":
                
                case "SetCameraBrightness":
                case "GetCameraBrightness":
                
                case "SetCameraPosition":
                case "GetCameraPosition":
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
