/*
 * Handles the single SetConferenceInput command. VerifyWellaRaCommand stores the parameter
 * dictionary and accepts only that name. SetConferenceInput then reads its input parameter and
 * invokes the callback without calling the device controller.
 */
using System;
using Ellarel.Videoconference;

namespace Interfaces.EvveRoConference
{
    class Conference : WellaRaInterface
    {

        #region constructor and update
        public Conference()
        {
            Init();
            _ClassName = typeof(Conference).Name;
        }

        #endregion

        

        #region Commands
        /// <summary>
        /// Reads the requested conference input and invokes the callback.
        /// </summary>
        /// <param name="callback">A callback that is called after the input has been read.</param>
        /// <param name="errorHandlingParameters">error handling parameters.</param>
        public void SetConferenceInput(object callback, object errorHandlingParameters)
        {
            // A null array or one shorter than three entries makes this throw, and the callback
            // then never runs.
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            // Reads the input parameter, which is empty if absent; the value is not passed on.
            string value = GetStringFromParameter("input");
            _CallbackMethod();
        }
        #endregion
        

        #region int eWellaRaCommand

        public string VerifyWellaRaCommand(Object methodName, Object parameters)
        {
            string CommandName = (string)methodName;
            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            // Any name other than SetConferenceInput returns the not-supported message built from
            // _ClassName.
            switch (CommandName)
            {
                case "SetConferenceInput":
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
