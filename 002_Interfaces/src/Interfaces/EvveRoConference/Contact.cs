/*
 * Bridges contact commands to the backend singleton. The add, update and remove commands read
 * their string parameters and hand them to WellaRaBackend. GetContactByNumber writes the backend's
 * answer back into the variable named by its returnValue parameter. Each command invokes the
 * callback synchronously once the backend call returns. VerifyWellaRaCommand must run first on the
 * same instance, because it sets the parameter dictionary that the getters read.
 */
using System;
using UnityEngine;
using Ellarel.Videoconference;
using SimpleJSON;

namespace Interfaces.EvveRoConference
{
    class Contact : WellaRaInterface
    {

        #region constructor and update

        public Contact()
        {
            Init();
            _ClassName = typeof(Contact).Name;
        }

        #endregion

        #region Commands


        public void GetContacts(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // Reads no parameters and only invokes the callback.
            _CallbackMethod();

        }

        public void AddContact(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // Missing name or telephonenumber parameters become empty strings and are passed to
            // the backend as such.
            string name = GetStringFromParameter("name");
            string phonenumber = GetStringFromParameter("telephonenumber");
            WellaRaBackend.GetInstance.AddContact(name, phonenumber);
                
            _CallbackMethod();
        }

        public void UpdateContact(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            // The id parameter, not the name, selects which contact is changed.
            string contactid = GetStringFromParameter("id");
            string name = GetStringFromParameter("name");
            string phonenumber = GetStringFromParameter("telephonenumber");
            WellaRaBackend.GetInstance.UpdateContact(contactid, name, phonenumber);

                
            

            _CallbackMethod();
        }
            
        public void RemoveContact(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            string contactid = GetStringFromParameter("id");
            // An absent id reaches the backend as an empty string.
            WellaRaBackend.GetInstance.DeleteContact(contactid);

            _CallbackMethod();
        }

        public void GetContactByNumber(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            string phonenumber = GetStringFromParameter("telephonenumber");
                
                
            string contactElement = WellaRaBackend.GetInstance.GetNameOrNumberByNumber(phonenumber);

                
            // This writes only when returnValue is marked as a variable, storing the result in
            // VariableDatabase under the variable name held in that parameter. A literal or
            // missing returnValue drops the result without notice.
            SetStringFromParameter ("returnValue", contactElement);

            _CallbackMethod();
        }

        #endregion

        #region eWellaRaCommand


        public string VerifyWellaRaCommand(object methodName, object parameters)
        {
            string CommandName = (string)methodName;
            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            // The five contact command names share one accepting break.
            switch (CommandName)
            {
                case "GetContacts":
                case "AddContact":
                case "UpdateContact":
                case "RemoveContact":
                case "GetContactByNumber":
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
