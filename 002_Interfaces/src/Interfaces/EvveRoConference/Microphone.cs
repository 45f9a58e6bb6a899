/*
 * Maps microphone commands onto the mute and unmute calls of the shared device controller.
 * VerifyWellaRaCommand must first have stored the parameter dictionary.
 */
using System;

namespace Interfaces.EvveRoConference
{
    class Microphone : WellaRaInterface
    {
        public Microphone()
        {
            Init();
            _ClassName = typeof(Microphone).Name;
        }

        #region Commands

        public void SetMicrophoneState(object callback, object errorHandlingParameters)
        {
           SetErrorHandlingParameters (errorHandlingParameters);
			_CallbackMethod = ConvertCallback (callback);

            // A missing state parameter returns false, so it mutes. A literal value goes through
            // Convert.ToBoolean, so "True" unmutes and "yes" throws FormatException.
            bool value = GetBooleanFromParameter("state");
                

            if (value)
            {
                // Neither call gets a completion handler, so the callback below runs without
                // waiting for the device.
                _api.MicrophoneUnmute(null);
            }
            else
            {
                _api.MicrophoneMute(null);
            }
               

			_CallbackMethod ();
        }

            
        public void GetMicrophoneState(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // Only the callback runs; no state is read from the device.
            _CallbackMethod();
        }


        #endregion


        //Mandatory needed
        #region Commmand Verification for Microphone

        public string VerifyWellaRaCommand(Object methodName, Object parameters)
        {
            string CommandName = (string)methodName;
            
            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            // Only the two microphone command names are accepted; anything else gets the
            // not-supported message.
            switch (CommandName)
            {
                case "SetMicrophoneState":
                    break;
                case "GetMicrophoneState":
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
