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

		public void Init() {
			_webserviceURL = ConfigManager.Instance.GetString("CMDBWebService");
			_webserviceURL = CheckCMDBURL(_webserviceURL);
		}		
		
		protected void ExecuteGetCommand(string command){
			string commandURL = GenerateFullCommandString(command);
			Coroutiner.Instance.StartNonMonoCoroutine(HandleGetCommand(commandURL));
		}
	
		private IEnumerator HandleGetCommand(string command){
			WWW wwwRequest = new WWW(command);
			yield return wwwRequest;
		
			if (!string.IsNullOrEmpty(wwwRequest.error)){
				Debug.LogError("Connection timed out. WWW Error: " + wwwRequest.error + ". For Command: " + command);
				HandlerRequestError(wwwRequest.error);
				yield break;
			}
			
			HandleResponse(wwwRequest.text);
		}
	
	
		private string GenerateFullCommandString(string command){			
			return (_webserviceURL + _Seperator + command);
		}
	
		private string CheckCMDBURL(string crestronURL){
			if(crestronURL.EndsWith("/")){
				crestronURL = crestronURL.TrimEnd('/');
			}	
			if(!(crestronURL.StartsWith("file:///")) && !(crestronURL.StartsWith("http://")) && !(crestronURL.StartsWith("https://"))){
				crestronURL = "file:///" + crestronURL;
			}	
			return crestronURL;
		}
		
		
		protected string GenerateCommand(string command, string identifier){
			string result = command + _Seperator + identifier;
			return result;
		}	
		
		protected virtual void HandleResponse(string responseText){
		}
		
		protected virtual void HandlerRequestError(string error) {
		}


	}
}
