/*
 * Builds request URLs for a configured web service and fetches them with GET requests that run as
 * coroutines. Subclasses receive the response body or the error text through the virtual hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
namespace Interfaces{
	public class CMDBInterface{
	
		private string _webserviceURL;

		protected string _Seperator = "/";
	
		public CMDBInterface() {
			Init();
		}

		/// <summary>
		/// Public, so it can be called again to re-read the configured URL.
		/// </summary>
		public void Init() {
			_webserviceURL = ConfigManager.Instance.GetString("CMDBWebService");
			_webserviceURL = CheckCMDBURL(_webserviceURL);
		}		
		
		protected void ExecuteGetCommand(string command){
			string commandURL = GenerateFullCommandString(command);
			// This returns before the request completes; results arrive later through
			// HandleResponse or HandlerRequestError.
			Coroutiner.Instance.StartNonMonoCoroutine(HandleGetCommand(commandURL));
		}
	
		private IEnumerator HandleGetCommand(string command){
			WWW wwwRequest = new WWW(command);
			yield return wwwRequest;
		
			if (!string.IsNullOrEmpty(wwwRequest.error)){
				Debug.LogError("Connection timed out. WWW Error: " + wwwRequest.error + ". For Command: " + command);
				HandlerRequestError(wwwRequest.error);
				// Stopping here means HandleResponse never runs for a failed request.
				yield break;
			}
			
			HandleResponse(wwwRequest.text);
		}
	
	
		private string GenerateFullCommandString(string command){			
			return (_webserviceURL + _Seperator + command);
		}
	
		private string CheckCMDBURL(string cmdbURL){
			if(cmdbURL.EndsWith("/")){
				// TrimEnd removes every trailing slash, so "api//" becomes "api" and the separator
				// is never doubled.
				cmdbURL = cmdbURL.TrimEnd('/');
			}	
			if(!(cmdbURL.StartsWith("file:///")) && !(cmdbURL.StartsWith("http://")) && !(cmdbURL.StartsWith("https://"))){
				cmdbURL = "file:///" + cmdbURL;
			}	
			return cmdbURL;
		}
		
		
		protected string GenerateCommand(string command, string identifier){
			// For example, "devices" and "42" give "devices/42", which the request then appends to
			// the base URL after another separator.
			return command + _Seperator + identifier;
		}	
		
		protected virtual void HandleResponse(string responseText){
		}
		
		protected virtual void HandlerRequestError(string error) {
		}


	}
}
