/*
 * Light wrapper with the same two operations and path layout as the other intensity light, but its
 * paths start with 'KNXLight'. A verified parameter dictionary is needed before either operation.
 * SetIntensity sends a set request after a range check. GetIntensity sends a get request whose
 * reply lands in the variable named by 'returnValue'.
 */
using UnityEngine;
using System;

namespace Interfaces.Crestron {
	public class KNXLight : CrestronInterface {

		/// <summary>
		/// The type name assigned here is the first segment of every request path this class
		/// builds.
		/// </summary>
		public KNXLight() {
			base.Init();
			this._ClassName = typeof(KNXLight).Name;
		}

		public void SetIntensity(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			int intensity = base.GetIntegerFromParameter("intensity");
			// Accepts 0 through 254 inclusive, checked once the value is resolved; a database
			// variable holding 300 fails here even though verification passed. On failure the
			// error trigger is published and the callback is called directly, so the sequence is
			// never left waiting.
			if (intensity >= 0 && intensity <= 254) {
				string command = this.GenerateSetIntensityCommand(crestronID, intensity);
				this.ExecuteSetCommand(command);
			} else {
				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
				_CallbackMethod();
			}
		}

		/// <summary>
		/// Needs 'returnValue' in the parameters even though it is not read here, because the base
		/// get coroutine uses it to store the reply.
		/// </summary>
		public void GetIntensity(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = GenerateGetIntensityCommand(base.GetStringFromParameter("crestronID"));
			this.ExecuteGetCommand(command);
		}

		private string GenerateSetIntensityCommand(string crestronID, int intensity) {
			// Example: crestronID 'hall' and intensity 0 give
			// 'KNXLight/hall/intensity/set?value=0'.
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "intensity" + this._Seperator + this._SetTag + this._ValueTag + intensity.ToString();
		}

		private string GeneratePoweringCommand(string command, string crestronID, int intensity) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + command + "?" + this._IntensityTag + intensity.ToString();
		}

		private string GenerateGetIntensityCommand(string crestronID) {
			// Example: crestronID 'hall' gives 'KNXLight/hall/intensity/get'.
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "intensity" + this._Seperator + "get";
		}

		/// <summary>
		/// Stores the parameters for the later command call and returns an empty string on success,
		/// or the first error found.
		/// </summary>
		public string VerifyCrestronCommand(object methodName, object parameters) {
			string command = (String)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			
			string error = string.Empty;
			switch (command) {
				case "SetIntensity":
					error = this.HandleSetIntensityCommand(command);
					break;
				case "GetIntensity":
					error = this.HandleGetIntensityCommand(command);
					break;
				default:
					error = this.HandleCommandNotKnown(command);
					break;
			}
			return error;
		}

		private string HandleKNXLightCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 1) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			return error;
		}

		/// <summary>
		/// Order of checks: count, then 'crestronID', then 'intensity'; only the first failure is
		/// reported.
		/// </summary>
		private string HandleSetIntensityCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 2) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'intensity'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("intensity")) {
				error = "Command: " + command + " is missing the required parameter: 'intensity'.";
			}
			return error;
		}
		
		/// <summary>
		/// Exactly two keys, 'crestronID' and 'returnValue'; an 'intensity' key here makes the
		/// count wrong.
		/// </summary>
		private string HandleGetIntensityCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 2) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'returnValue'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("returnValue")) {
				error = "Command: " + command + " is missing the required parameter: 'returnValue'.";
			}
			return error;
		}

	}
}
