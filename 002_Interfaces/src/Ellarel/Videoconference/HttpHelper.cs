using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Ellarel.Videoconference
{ 
	/// <summary>
	/// Class to encapsulate the HTTP communication. 
	/// Adds AUTHORIZATION headers and constructs the request url based one the ip address.
	/// </summary>
	public class HttpHelper
	{
		private string requestPath;
		private string lastUsedIp;
		private const string HTTP_PREFIX = "https://";

		private CiscoDeviceConfiguration config;

		public HttpHelper(CiscoDeviceConfiguration config)
		{
			this.config = config;
		}
		

		/// <summary>
		/// send a http get request with the config ip address.
		/// </summary>
		/// <param name="requestCommand">request command.</param>
		/// <param name="onFinish">On finish callback.</param>
		public IEnumerator HttpGet(string requestCommand, Action<ResponseDTO> onFinish = null)
		{       
			ResponseDTO result = new ResponseDTO();

#pragma warning disable
			var request = UnityWebRequest.Get(GetRequestPath() + requestCommand);
			request.SetRequestHeader("AUTHORIZATION", GetAuthotizationHeader());

			yield return request.Send();
			
			if (request.isError)
			{
				var error = request.error;
				if (request.downloadHandler != null)
				{
					error = error + "\n" + request.downloadHandler.text;
				}

				result.ErrorMessage = error;
				result.Result = null;
			}
			else
			{
				result.ErrorMessage = null;
				result.Result = request.downloadHandler.text;
			}
#pragma warning restore
            
			if (onFinish != null)
			{
				onFinish(result);
			}
		}


		/// <summary>
        /// send a http post request with the config ip address.
        /// </summary>
        /// <param name="requestCommand">request command.</param>
        /// <param name="cookie">cookie.</param>
        /// <param name="pathSuffix">path suffix.</param>
        /// <param name="additionalHeaderInfo">additional header information.</param>
        /// <param name="onFinish">On finish callback.</param>
        public IEnumerator HttpPost(string requestCommand, string cookie = null, string pathSuffix = "putxml",
			Dictionary<string, string> additionalHeaderInfo = null, Action<ResponseDTO> onFinish = null)
		{
			ResponseDTO result = new ResponseDTO();

			var request = HttpPost(requestCommand, cookie, pathSuffix, additionalHeaderInfo);
			yield return request;

			if (!string.IsNullOrEmpty(request.error))
			{
				result.Result = null;
				result.ErrorMessage = request.error;

				Debug.LogError(request.error);
			}
			else
			{
				result.ErrorMessage = null;
				result.Result = request.text;

				Debug.Log(request.text);
			}

			if (request.responseHeaders.ContainsKey("Set-Cookie"))
			{
				result.Cookie = request.responseHeaders["Set-Cookie"];
			}
			
			if (onFinish != null)
			{
				onFinish(result);
			}
		}
		
		
		public void HttpPostFireAndForget(string requestCommand, string cookie = null, string pathSuffix = "putxml",
			Dictionary<string, string> additionalHeaderInfo = null)
		{
			HttpPost(requestCommand, cookie, pathSuffix, additionalHeaderInfo);
		}
		
        
		/// <summary>
		/// send a http post request with the config ip address.
		/// </summary>
		/// <param name="requestCommand">request command.</param>
		/// <param name="cookie">cookie.</param>
		/// <param name="pathSuffix">path suffix.</param>
		/// <param name="additionalHeaderInfo">additional header information.</param>
		private UnityEngine.WWW HttpPost(string requestCommand, string cookie = null, string pathSuffix = "putxml",
			Dictionary<string, string> additionalHeaderInfo = null)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			var headers = new Dictionary<string, string>();

			if (additionalHeaderInfo != null)
			{
				foreach (var key in additionalHeaderInfo.Keys)
				{
					headers.Add(key, additionalHeaderInfo[key]);
				}
			}
			else
			{
				headers.Add("Content-Type", "text/xml");
			}

			if (!string.IsNullOrEmpty(cookie))
			{
				headers.Add("Cookie", "SessionId=" + cookie);
			}

			byte[] convertedCommand = null;

			if (!string.IsNullOrEmpty(requestCommand))
			{
				convertedCommand = encoding.GetBytes(requestCommand);
			}
			return new UnityEngine.WWW(GetRequestPath() + pathSuffix, convertedCommand, headers);
		}


		/// <summary>
		/// Gets the authotization header.
		/// </summary>
		/// <returns>The authotization header.</returns>
		public string GetAuthotizationHeader()
		{
			var authorizationData = config.Username + ":" + config.Password;
			authorizationData = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(authorizationData));
			authorizationData = "Basic " + authorizationData;
			return authorizationData;
		}


		/// <summary>
		/// Gets the request path. (if the ip address changes it automaticly changes the path)
		/// </summary>
		/// <returns>The request path.</returns>
		private string GetRequestPath()
		{
			// if the configured ip didn't changed just return the path
			if (lastUsedIp == config.IpAddress)
			{
				return requestPath;
			}

			// if not create new path
			lastUsedIp = config.IpAddress;
			requestPath = HTTP_PREFIX + config.IpAddress + "/";

			return requestPath;
		}
	}
}
