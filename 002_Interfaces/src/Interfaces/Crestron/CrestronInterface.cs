/*
 * Base class for device wrappers that turn named commands into URL requests against a configured
 * web service and report the outcome. A caller first runs a subclass's VerifyCrestronCommand,
 * which stores the parameter dictionary. It then calls a command method, which records error
 * context and a callback, reads parameters through the Get*FromParameter helpers, and passes a
 * relative command to ExecuteSetCommand or ExecuteGetCommand. These start a coroutine that sends
 * the request, logs the result and publishes an OnErrorTriggerMessage on failure. For get commands
 * the coroutine also stores the response in the VariableDatabase, and in both outcomes it invokes
 * the callback. Parameters, callback and error context live in instance fields, so one instance
 * tracks one command at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Interfaces.Crestron {
	public class CrestronInterface {
		/// <summary>
		/// Invoked when the request coroutine finishes, on success and failure alike, or directly
		/// by a subclass that rejects a value before any request; each command method overwrites
		/// it.
		/// </summary>
		protected CallbackMethod _CallbackMethod;

		/// <summary>
		/// Base URL read in Init, kept without a trailing slash and always carrying a scheme
		/// prefix.
		/// </summary>
		private string _webserviceURL;
		private object _requestResponesObject;

		/// <summary>
		/// Set by each subclass constructor to its own type name; it becomes the first path segment
		/// of every command and appears in the unsupported-command message, so renaming a subclass
		/// changes its request paths.
		/// </summary>
		protected string _ClassName;
		/// <summary>
		/// Parameter name to value; assigned by VerifyCrestronCommand and read by the command
		/// methods, so verification must run first on the same instance.
		/// </summary>
		protected Dictionary<string, ValueStruct> _ParameterDictionary;
		protected string _CommandName;
		protected string _ReferingSceneName;
		protected string _CommandLine;

		protected string _Seperator = "/";
		protected string _ValueTag = "value=";
		protected string _OutputIDTag = "outputId=";
		protected string _InputIDTag = "inputId=";
		protected string _IntensityTag = "intensity=";
		protected string _VolumeTag = "volume=";
		protected string _PresetTag = "preset=";
		protected string _AudioDSPInputIDTag = "audioDSPInputId=";
		protected string _GetTag = "get?";
		protected string _SetTag = "set?";
		protected string _CallTag = "call?";

		public delegate void CallbackMethod();

		public CrestronInterface() {

		}

		/// <summary>
		/// Must run before any Execute call, because GenerateFullCommandString prepends this URL.
		/// </summary>
		protected void Init() {
			_webserviceURL = ConfigManager.Instance.GetString("CrestronWebService");
			_webserviceURL = CheckCrestronURL(_webserviceURL);
		}

		/// <summary>
		/// When isVariable is true, value holds the name of a VariableDatabase entry that is read
		/// at execution time; otherwise value is used as the literal.
		/// </summary>
		public struct ValueStruct {
			public object value;
			public bool isVariable;
		}

		protected Dictionary<string, ValueStruct> ConvertParameters(object parameter) {
			return (Dictionary<string, ValueStruct>)parameter;
		}

		protected CallbackMethod ConvertCallback(object callback) {
			return (CallbackMethod)callback;
		}

		/// <summary>
		/// Expects at least three strings in the order command name, referring scene name, source
		/// line; they only feed the log lines and the OnErrorTriggerMessage.
		/// </summary>
		public void SetErrorHandlingParameters(object errorHandlingParameters) {
			string[] array = (string[])errorHandlingParameters;
			this._CommandName = array[0];
			this._ReferingSceneName = array[1];
			this._CommandLine = array[2];
		}

		protected void ExecuteSetCommand(string command) {
			string requestURL = this.GenerateFullCommandString(command);
			Coroutiner.Instance.StartNonMonoCoroutine(this.HandleSetCommand(requestURL));
		}

		protected void ExecuteGetCommand(string command) {
			string requestURL = this.GenerateFullCommandString(command);
			Coroutiner.Instance.StartNonMonoCoroutine(this.HandleGetCommand(requestURL));
		}

		/// <summary>
		/// Waits for the request, then logs and publishes an error trigger if WWW reports an error;
		/// the response body is not used for set commands.
		/// </summary>
		private IEnumerator HandleSetCommand(string request)
		{
			WWW wwwRequest = new WWW(request);
			yield return wwwRequest;

			if (!String.IsNullOrEmpty(wwwRequest.error)) {
				Debug.LogError("Scene: " + this._ReferingSceneName + ". Crestron Command Error: " + this._CommandName + ". Command-URL: " + request + " WWW-Error: " + wwwRequest.error + ". Line: " + this._CommandLine);

				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
			} else {
				Debug.Log("Scene: " + this._ReferingSceneName + ". Crestron Command: " + this._CommandName + ". Command-URL: " + request + " successfully send. Line: " + this._CommandLine);
			}
			_CallbackMethod();
		}

		/// <summary>
		/// Same flow as HandleSetCommand, but on success the response text is stored through
		/// SetVariableInDatabase before the log line is written.
		/// </summary>
		private IEnumerator HandleGetCommand(string request) {
			WWW wwwRequest = new WWW(request);
			yield return wwwRequest;
			
			if (!String.IsNullOrEmpty(wwwRequest.error)) {
				Debug.LogError("Scene: " + this._ReferingSceneName + ". Crestron Command Error: " + this._CommandName + ". Command-URL: " + request + " WWW-Error: " + wwwRequest.error + ". Line: " + this._CommandLine);

				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
			} else {
				this.SetVariableInDatabase(wwwRequest.text);
				Debug.Log("Scene: " + this._ReferingSceneName + ". Crestron Command: " + this._CommandName + ". Command-URL: " + request + " successfully send. Received value = " + wwwRequest.text + ". Line: " + this._CommandLine);
			}
			_CallbackMethod();
		}

		/// <summary>
		/// The 'returnValue' parameter's value, converted to a string, names the database variable
		/// that receives the response; every get command's verification requires that key.
		/// </summary>
		protected void SetVariableInDatabase(object value) {
			ValueStruct valueStruct;
			this._ParameterDictionary.TryGetValue("returnValue", out valueStruct);
			VariableDatabase.getInstance.SetValue(Convert.ToString(valueStruct.value), value);
		}

		protected string GenerateFullCommandString(string command) {
			return this._webserviceURL + this._Seperator + command;
		}

		private String CheckCrestronURL(string crestronURL) {
			if (crestronURL.EndsWith("/")) {
				crestronURL = crestronURL.TrimEnd(new char[]{'/'});
			}
			if (!crestronURL.StartsWith("file:///") && !crestronURL.StartsWith("http://") && !crestronURL.StartsWith("https://")) {
				crestronURL = "file:///" + crestronURL;
			}
			return crestronURL;
		}
			
		/// <summary>
		/// A missing key yields the default struct (value null, isVariable false), so the literal
		/// branch runs, and Convert.ToString of a null object gives an empty string.
		/// </summary>
		protected string GetStringFromParameter(string valueName) {
			string data = string.Empty;
			ValueStruct valueStruct;
			this._ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable) {
				data = VariableDatabase.getInstance.GetValue<string>(Convert.ToString(valueStruct.value));
			} else {
				data = Convert.ToString(valueStruct.value);
			}
			return data;
		}

		/// <summary>
		/// With a missing key, Convert.ToInt32(null) returns 0. That value passes the intensity
		/// range check but fails the preset range check.
		/// </summary>
		protected int GetIntegerFromParameter(string valueName) {
			int data = -1;
			ValueStruct valueStruct;
			this._ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable) {
				data = VariableDatabase.getInstance.GetValue<int>(Convert.ToString(valueStruct.value));
			} else {
				data = Convert.ToInt32(valueStruct.value);
			}
			return data;
		}

		protected float GetFlaotFormParameters(string valueName) {
			float data = -1;
			ValueStruct valueStruct;
			this._ParameterDictionary.TryGetValue(valueName, out valueStruct);
			if (valueStruct.isVariable) {
				data = VariableDatabase.getInstance.GetValue<float>(Convert.ToString(valueStruct.value));
			} else {
				// Invariant culture makes a literal such as '0.5' parse as one half on any machine
				// locale.
				data = Convert.ToSingle(valueStruct.value, System.Globalization.CultureInfo.InvariantCulture);
			}
			return data;
		}
		
		/// <summary>
		/// Copies every parameter into Exception.Data so a handler can inspect the rejected values;
		/// Data.Add cannot meet a duplicate because the keys come from a dictionary.
		/// </summary>
		protected Exception GenerateException() {
			Exception exception = new Interfaces.Crestron.CrestronInterfaceException("Parameter Error: illegal content");

			foreach (KeyValuePair<string, ValueStruct> item in this._ParameterDictionary) {
				exception.Data.Add(item.Key, item.Value.value);
			}
			return exception;
		}

		/// <summary>
		/// Returns an empty string only when there is exactly one parameter and it is 'crestronID';
		/// otherwise it returns the matching error text.
		/// </summary>
		protected string VerifyDefaultCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 1) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			return error;
		}

		protected string HandleCommandNotKnown(string command) {
			return "Command: " + command + " isn't supported by the " + _ClassName;
		}

	}
}
