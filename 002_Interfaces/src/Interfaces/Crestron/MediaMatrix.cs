/*
 * Switch wrapper that routes an input to an output, clears an output or reads an output's current
 * route, separately for video and audio. Each public method resolves its parameters from the
 * verified dictionary and passes a component name, 'video' or 'audio', to a shared path builder.
 * It then starts a set or get request through the base flow. Set and unset requests only report
 * success or failure. Get requests store the reply in the variable named by 'returnValue'.
 * VerifyCrestronCommand must run first so that these reads find the expected keys.
 */
using UnityEngine;
using System;

namespace Interfaces.Crestron {
	public class MediaMatrix : CrestronInterface {

		public MediaMatrix() {
			base.Init();
			this._ClassName = typeof(MediaMatrix).Name;
		}

		/// <summary>
		/// Reads 'inputID' and 'outputID' as strings, so they may be literals or database
		/// variables; they are not checked against any range.
		/// </summary>
		public void SetVideoCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			string inputID = base.GetStringFromParameter("inputID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateSetCrosspointCommand("video", crestronID, inputID, outputID);
			this.ExecuteSetCommand(command);
		}

		/// <summary>
		/// Clearing a route needs only the output; no input is read.
		/// </summary>
		public void UnsetVideoCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateUnsetCrosspointCommand("video", crestronID, outputID);
			this.ExecuteSetCommand(command);
		}

		/// <summary>
		/// Get request; the reply describing the route is stored under the 'returnValue' variable
		/// by the base coroutine.
		/// </summary>
		public void GetVideoCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateGetCrosspointCommand("video", crestronID, outputID);
			this.ExecuteGetCommand(command);
		}

		/// <summary>
		/// Same as SetVideoCrosspoint with component 'audio', which changes only the third path
		/// segment.
		/// </summary>
		public void SetAudioCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);

			string crestronID = base.GetStringFromParameter("crestronID");
			string inputID = base.GetStringFromParameter("inputID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateSetCrosspointCommand("audio", crestronID, inputID, outputID);
			this.ExecuteSetCommand(command);
		}

		public void UnsetAudioCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);

			string crestronID = base.GetStringFromParameter("crestronID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateUnsetCrosspointCommand("audio", crestronID, outputID);
			this.ExecuteSetCommand(command);
		}

		public void GetAudioCrosspoint(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			string outputID = base.GetStringFromParameter("outputID");
			string command = this.GenerateGetCrosspointCommand("audio", crestronID, outputID);
			this.ExecuteGetCommand(command);
		}

		/// <summary>
		/// Example: component 'video', identifier 'm1', input '2', output '5' give
		/// 'MediaMatrix/m1/video/crosspoint/set?inputId=2&amp;outputId=5'. The query keys use
		/// 'inputId' and 'outputId', while the parameter dictionary uses 'inputID' and 'outputID'.
		/// </summary>
		private string GenerateSetCrosspointCommand(string component, string identifier, string inputID, string outputID) {
			return this._ClassName + this._Seperator + identifier + this._Seperator + component + this._Seperator + "crosspoint" + this._Seperator + "set" + "?" + this._InputIDTag + inputID + "&" + this._OutputIDTag + outputID;
		}

		/// <summary>
		/// Example: audio, 'm1', output '5' give
		/// 'MediaMatrix/m1/audio/crosspoint/unset?outputId=5'.
		/// </summary>
		private string GenerateUnsetCrosspointCommand(string component, string identifier, string outputID) {
			return this._ClassName + this._Seperator + identifier + this._Seperator + component + this._Seperator + "crosspoint" + this._Seperator + "unset" + "?" + this._OutputIDTag + outputID;
		}

		/// <summary>
		/// Same layout as the unset path with 'get' as the action, for example
		/// 'MediaMatrix/m1/video/crosspoint/get?outputId=5'.
		/// </summary>
		private string GenerateGetCrosspointCommand(string component, string identifier, string outputID) {
			return this._ClassName + this._Seperator + identifier + this._Seperator + component + this._Seperator + "crosspoint" + this._Seperator + "get" + "?" + this._OutputIDTag + outputID;
		}

		/// <summary>
		/// Video and audio variants share one validator per action, because their parameter sets
		/// are identical.
		/// </summary>
		public string VerifyCrestronCommand(object methodName, object parameters) {
			string command = (String)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			
			string error = string.Empty;
			switch (command) {
			case "SetVideoCrosspoint":
			case "SetAudioCrosspoint":
				error = this.HandleSetCrosspointCommand(command);
				break;
			case "GetVideoCrosspoint":
			case "GetAudioCrosspoint":
				error = this.HandleGetCrosspointCommand(command);
				break;
			case "UnsetVideoCrosspoint":
			case "UnsetAudioCrosspoint":
				error = this.HandleUnsetCrosspointCommand(command);
				break;
			default:
				error = this.HandleCommandNotKnown(command);
				break;
			}
			return error;
		}

		private string HandleMediaMatrixCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 1) {
				error = "Command: " + command + " doesn't has the correct number of parameters. Excepted parameters are: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			return error;
		}

		/// <summary>
		/// Set needs exactly three keys: 'crestronID', 'inputID' and 'outputID'. A fourth key, such
		/// as a stray 'returnValue', fails the count check.
		/// </summary>
		private string HandleSetCrosspointCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 3) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'inputID', 'outputID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("inputID")) {
				error = "Command: " + command + " is missing the required parameter: 'inputID'.";
			} else if (!this._ParameterDictionary.ContainsKey("outputID")) {
				error = "Command: " + command + " is missing the required parameter: 'outputID'.";
			}
			return error;
		}
		
		/// <summary>
		/// Unset needs exactly 'crestronID' and 'outputID'.
		/// </summary>
		private string HandleUnsetCrosspointCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 2) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'outputID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("outputID")) {
				error = "Command: " + command + " is missing the required parameter: 'outputID'.";
			}
			return error;
		}

		/// <summary>
		/// Get also needs three keys, but 'returnValue' takes the place of 'inputID'. The count
		/// alone cannot tell the two sets apart, so the key checks that follow are what reject a
		/// set-style dictionary.
		/// </summary>
		private string HandleGetCrosspointCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 3) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'outputID', 'returnValue'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("outputID")) {
				error = "Command: " + command + " is missing the required parameter: 'outputID'.";
			} else if (!this._ParameterDictionary.ContainsKey("returnValue")) {
				error = "Command: " + command + " is missing the required parameter: 'returnValue'.";
			}
			return error;
		}
	}
}
