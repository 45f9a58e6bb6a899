/*
 * Exposes audio commands to the command system. VerifyWellaRaCommand stores the parameter
 * dictionary and accepts SetVolume and GetVolume. The matching method then reads its parameters,
 * talks to the shared device controller and invokes the caller's callback.
 */
using System;

namespace Interfaces.EvveRoConference
{
    class Audio : WellaRaInterface
    {
        #region constructor and update

        /// <summary>
        /// Init fetches the shared device controller into _api. _ClassName feeds
        /// HandleCommandNotKnown, giving for example "Command: Mute isn't supported by the Audio".
        /// </summary>
        public Audio()
        {
            Init();
            _ClassName = typeof(Audio).Name;
        }
       

        #endregion

        #region Commands
        /// <summary>
        /// Sets the volume.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="errorHandlingParameters"></param>
        public void SetVolume(object callback, object errorHandlingParameters)

        {
            // errorHandlingParameters must be a string array of at least three entries, and
            // callback must be a CallbackMethod; otherwise the casts throw.
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            
            // A missing volume parameter yields -1, which is passed to the device unchanged.
            int value = GetIntegerFromParameter("volume");

           // No completion handler is given, so the callback below fires right after the request
           // is issued.
           _api.SetAudioVolume(value, null);
            
            _CallbackMethod();

        }

        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="errorHandlingParameters"></param>
        public void GetVolume(object callback, object errorHandlingParameters)

        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            _CallbackMethod();

        }
        #endregion
        

        //Mandatory needed
        #region int eWellaRaCommand

        public string VerifyWellaRaCommand(Object methodName, Object parameters)
        {
            string CommandName = (string)methodName;
            _ParameterDictionary = ConvertParameters(parameters);
            // An empty result means the command is accepted; only unknown names produce a message.
            string verification = String.Empty;
            switch (CommandName)
            {
                case "SetVolume":
                    break;
                case "GetVolume":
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
