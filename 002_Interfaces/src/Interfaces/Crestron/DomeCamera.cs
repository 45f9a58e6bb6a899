/*
 * Camera wrapper that sends movement, zoom, stop and preset commands as set requests through the
 * base request flow. VerifyCrestronCommand sorts method names into two groups: the motions, which
 * need only 'crestronID', and the two preset methods, which also need 'presetNumber'. Each public
 * method records error context and its callback, builds a path under the class name and starts the
 * request. Preset methods first check the number range and skip the request when it fails. No
 * method here reads a response, so none needs 'returnValue'.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Interfaces.Crestron {
	public class DomeCamera : CrestronInterface {
		private static Dictionary<string, int> rc;

		public DomeCamera() {
			base.Init();
			this._ClassName = typeof(DomeCamera).Name;
		}

		/// <summary>
		/// Sends 'DomeCamera/&lt;id&gt;/move/right'; the other direction methods differ only in the
		/// last segment.
		/// </summary>
		public void MoveRight(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateMoveCommand(base.GetStringFromParameter("crestronID"), "right");
			this.ExecuteSetCommand(command);
		}

		public void MoveLeft(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateMoveCommand(base.GetStringFromParameter("crestronID"), "left");
			this.ExecuteSetCommand(command);
		}

		public void MoveUp(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateMoveCommand(base.GetStringFromParameter("crestronID"), "up");
			this.ExecuteSetCommand(command);
		}

		public void MoveDown(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateMoveCommand(base.GetStringFromParameter("crestronID"), "down");
			this.ExecuteSetCommand(command);
		}

		/// <summary>
		/// Zoom paths follow the same form, for example 'DomeCamera/&lt;id&gt;/zoom/in'.
		/// </summary>
		public void ZoomIn(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateZoomCommand(base.GetStringFromParameter("crestronID"), "in");
			this.ExecuteSetCommand(command);
		}

		public void ZoomOut(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateZoomCommand(base.GetStringFromParameter("crestronID"), "out");
			this.ExecuteSetCommand(command);
		}

		/// <summary>
		/// Sends 'DomeCamera/&lt;id&gt;/stop', with no direction segment.
		/// </summary>
		public void Stop(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateStopCommand(base.GetStringFromParameter("crestronID"));
			this.ExecuteSetCommand(command);
		}

		public void CallPreset(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			int presetNumber = base.GetIntegerFromParameter("presetNumber");
			// Only presets 1 through 8 are accepted, and the check runs after the number is
			// resolved, possibly from the variable database. A value such as 0 or 9 publishes the
			// error trigger and runs the callback immediately, without contacting the service.
			if (presetNumber >= 1 && presetNumber <= 8) {
				string command = this.GeneratePresetCommand(crestronID, presetNumber, "call");
				this.ExecuteSetCommand(command);
			} else {
				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
				_CallbackMethod();
			}
		}

		/// <summary>
		/// Same range rule as CallPreset; only the final path segment differs, 'save' instead of
		/// 'call'.
		/// </summary>
		public void SavePreset(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			int presetNumber = base.GetIntegerFromParameter("presetNumber");
			if (presetNumber >= 1 && presetNumber <= 8) {
				string command = this.GeneratePresetCommand(crestronID, presetNumber, "save");
				this.ExecuteSetCommand(command);
			} else {
				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
				_CallbackMethod();
			}
		}

		private string GenerateMoveCommand(string crestronID, string command) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "move" + this._Seperator + command;
		}

		private string GenerateStopCommand(string crestronID) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "stop";
		}

		private string GenerateZoomCommand(string crestronID, string command) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "zoom" + this._Seperator + command;
		}

		private string GenerateFoucsCommand(string crestronID, string command) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "focus" + this._Seperator + command;
		}

		/// <summary>
		/// Example: crestronID 'cam1', preset 3 and action 'call' give
		/// 'DomeCamera/cam1/preset/3/call'; the number sits before the action.
		/// </summary>
		private string GeneratePresetCommand(string crestronID, int presetNumber, string command) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "preset" + this._Seperator + presetNumber.ToString() + this._Seperator + command;
		}

		private string GeneratePoweringCommand(string crestronID, string command) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + command;
		}

		/// <summary>
		/// Returns an empty string when the parameters fit; any name outside both groups yields the
		/// unsupported-command message naming this class.
		/// </summary>
		public string VerifyCrestronCommand(object methodName, object parameters) {
			string command = (String)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			
			string error = string.Empty;
			switch (command) {
				case "MoveRight":
				case "MoveLeft":
				case "MoveUp":
				case "MoveDown":
				case "ZoomIn":
				case "ZoomOut":
				case "Stop":
					error = this.HandleDomeCameraCommand(command);
					break;
				case "CallPreset":
				case "SavePreset":
					error = this.HandlePresetCommand(command);
					break;
				default:
					error = this.HandleCommandNotKnown(command);
					break;
			}
			return error;
		}

		/// <summary>
		/// Motion commands take exactly one parameter, 'crestronID'; any extra key fails the count
		/// check.
		/// </summary>
		private string HandleDomeCameraCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 1) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			return error;
		}

		/// <summary>
		/// Requires exactly 'crestronID' and 'presetNumber'; only their presence is checked here,
		/// and the preset methods check the number's range later.
		/// </summary>
		private string HandlePresetCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 2) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'presetNumber'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("presetNumber")) {
				error = "Command: " + command + " is missing the required parameter: 'presetNumber'.";
			}
			return error;
		}
	}
}
