/*
 * Sets the device's menu language from a language parameter. It answers GetLanguage by only
 * invoking the callback. Names are matched against the Locale enumeration exactly, and anything
 * unmatched, empty or missing falls back to English.
 */
using System;
using Ellarel.Videoconference;

namespace Interfaces.EvveRoConference
{
    class Setting : WellaRaInterface
    {

        #region constructor and update

        public Setting()
        {
            Init();
            _ClassName = typeof(Setting).Name;
        }

        #endregion

        #region Commands
        public void SetLanguage(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // An absent language parameter reads as an empty string.
            string value = GetStringFromParameter("language");
                

            // TryParseEnum accepts only a defined member name with exact case. So "english", or an
            // empty value, becomes Locale.English.
            _api.SetMenuLanguage(TryParseEnum<Locale>(value, Locale.English), null);

            _CallbackMethod();

        }

        public void GetLanguage(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            _CallbackMethod();
        }

        /// <summary>
        /// For member names this gives the same result as TryParseEnum with English as the default.
        /// Each Locale member's name is compared ordinally with s, and the last match, if any,
        /// wins.
        /// </summary>
        private Locale GetLocaleFromString(string s)
        {

            Locale defaultLocale = Locale.English;

            foreach (Locale language in Enum.GetValues(typeof(Locale)))
            {
                if (language.ToString().Equals(s))
                    defaultLocale = language;
            }

            return defaultLocale;
        }

        #endregion

        #region eWellaRaCommand

        public string VerifyWellaRaCommand(Object methodName, Object parameters)
        {
            string CommandName = (string)methodName;
            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            // Only SetLanguage and GetLanguage are accepted.
            switch (CommandName)
            {   
                case "SetLanguage":
                    break;
                case "GetLanguage":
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
