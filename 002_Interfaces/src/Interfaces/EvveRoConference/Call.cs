/*
 * Drives phone calls through the shared device controller. StartCall dials asynchronously, and
 * OnFinishStartCall extracts the call id from the device's XML answer into the static _callID.
 * EndCall later uses that id to hang up. Because the field is static, every Call instance shares
 * the one stored id. The remaining commands read their parameters and invoke the callback, and
 * SendDtmf also forwards its tone string. VerifyWellaRaCommand must run first so that the
 * parameter dictionary is set.
 */
using System;
using System.Xml;
using UnityEngine;
using Ellarel.Videoconference;


namespace Interfaces.EvveRoConference
{
    class Call : WellaRaInterface
    {
        #region Variables

        // Shared by all Call commands: EndCall is a command of its own and ends the call StartCall began.
        private static int _callID = -1;

        #endregion

        #region constructor and update


        public Call()
        {
            Init();
            _ClassName = typeof(Call).Name;
        }

        

        #endregion

        #region Commands
        public void StartCall(object callback, object errorHandlingParameters)
        {
            // The callback stays in _CallbackMethod until OnFinishStartCall runs. Another command
            // on the same instance before then replaces it.
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);


            // A missing phoneNumber parameter reads as an empty string, which takes the early
            // return below.
            string phonenumber = GetStringFromParameter("phoneNumber");

            // With no number the method invokes the callback and returns without dialing.
            if (String.IsNullOrEmpty(phonenumber))
            {
                _CallbackMethod();
                return;    
            }
            // The call id arrives asynchronously; OnFinishStartCall stores it and then calls back.
            _api.SetOutgoingCall(phonenumber, OnFinishStartCall);
        }

        
        /// <summary>
        /// Runs when the dial request answers. A result of
        /// &lt;Command&gt;&lt;DialResult&gt;&lt;CallId&gt;7&lt;/CallId&gt;&lt;/DialResult&gt;&lt;/Command&gt;
        /// sets _callID to 7.
        /// </summary>
        private void OnFinishStartCall(ResponseDTO response)
        {
            try
            {

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response.Result);

                string xpath = "/Command/DialResult/CallId";
                // SelectSingleNode returns null when the path is absent, so InnerText throws and
                // the catch below resets the id.
                string callIdText = doc.SelectSingleNode(xpath).InnerText;

                    
                // Parse it to return the int CallId

                _callID = int.Parse(callIdText);
            }
            catch (Exception)
            {
                // Any failure, whether bad XML, a missing node or non-numeric text, leaves -1, the
                // value EndCall treats as no stored call.
                _callID = -1;
            }

            // The callback fires on success and failure alike, so it does not tell the caller
            // whether an id was obtained.
            _CallbackMethod();
        }
          

        public void EndCall(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);



                // Without a stored id nothing is sent to the device, but the callback below still
                // runs.
                if(_callID != -1)
                _api.SetFinishActiveCall(_callID, null);

            _CallbackMethod();
        }

        public void GetConnectionTypes(object callback, object errorHandlingParameters)
        {


            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            _CallbackMethod();
        }

        public void SetConnectionTypes(object callback, object errorHandlingParameters)
        {


            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            string value = GetStringFromParameter("type");

           
            _CallbackMethod();
        }

        public void GetConnectionType(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);

            string value = GetStringFromParameter("type");


            _CallbackMethod();
        }

        public void SendDtmf(object callback, object errorHandlingParameters)
        {
            SetErrorHandlingParameters(errorHandlingParameters);
            _CallbackMethod = ConvertCallback(callback);
            // A missing dtmfString becomes an empty string and is still sent.
            string dtmfString = GetStringFromParameter("dtmfString");


            _api.SendDtmf(dtmfString, null);


            _CallbackMethod();

        }



        #endregion

        #region eWellaRaCommand

        public string VerifyWellaRaCommand(object methodName, object parameters)
        {
            string CommandName = (string)methodName;

            _ParameterDictionary = ConvertParameters(parameters);
            string verification = String.Empty;
            switch (CommandName)
            {
                // The stacked labels share one empty break, so all six names are accepted.
                case "StartCall":
                case "EndCall":
                case "GetConnectionTypes":
                case "SetConnectionTypes":
                case "GetConnectionType":
                case "SendDtmf":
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
