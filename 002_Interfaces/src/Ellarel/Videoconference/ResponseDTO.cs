namespace Ellarel.Videoconference
{
    using System;
    
    /// <summary>
    /// DTO Class for receiving responses from Cisco device via Http POST request
    /// </summary>
    [Serializable]
    public class ResponseDTO
    {
        /// <summary>
        /// This element is always included and indicates the result of the executed request. The schema element defines the reason codes.
        /// </summary>
        public string Result;

        /// <summary> This element contains an explanatory text describing the cause of an error.</summary>
        public string ErrorMessage;

        /// <summary> This element contains the cookies.</summary>
        public string Cookie;
    }
}
