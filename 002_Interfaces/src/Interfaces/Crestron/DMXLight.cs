/*
 * Light wrapper that sets and reads an intensity through the shared base request flow.
 * VerifyCrestronCommand checks that the parameter set matches the named method and stores it.
 * SetIntensity or GetIntensity then resolves those parameters, builds a path under the class name
 * and starts the request. GetIntensity's response is written to the variable named by
 * 'returnValue'.
 */
using System;

namespace Interfaces.Crestron {
	public class DMXLight : CrestronInterface {

		/// <summary>
		/// Init and the class name assignment are independent, but both must finish before any
		/// command path is built.
		/// </summary>
		public DMXLight() {
			base.Init();
			this._ClassName = typeof(DMXLight).Name;
		}

		public void SetIntensity(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string crestronID = base.GetStringFromParameter("crestronID");
			int intensity = base.GetIntegerFromParameter("intensity");
			// The range is checked here, not during verification, because the value may come from
			// the variable database and is only known now. Out of range, for example 255 or -1, no
			// request is sent: the error trigger is published and the callback runs at once, so
			// the caller still continues.
			if (intensity >= 0 && intensity <= 254) {
				string command = this.GenerateSetIntensityCommand(crestronID, intensity);
				this.ExecuteSetCommand(command);
			} else {
				OnErrorTriggerMessage trigger = new OnErrorTriggerMessage(this._ReferingSceneName, this._CommandName);
				EventAggregator.Instance.Publish<OnErrorTriggerMessage>(trigger);
				_CallbackMethod();
			}
		}

		public void GetIntensity(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = GenerateGetIntensityCommand(base.GetStringFromParameter("crestronID"));
			this.ExecuteGetCommand(command);
		}

		private string GenerateSetIntensityCommand(string crestronID, int intensity) {
			// Example: crestronID '7' and intensity 128 give 'DMXLight/7/intensity/set?value=128',
			// which is then appended to the base URL after a slash.
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "intensity" + this._Seperator + this._SetTag + this._ValueTag + intensity.ToString();
		}

		private string GeneratePoweringCommand(string command, string crestronID, int intensity) {
			return this._ClassName + this._Seperator + crestronID + this._Seperator + command + "?" + this._IntensityTag + intensity.ToString();
		}

		private string GenerateGetIntensityCommand(string crestronID) {
			// Example: crestronID '7' gives 'DMXLight/7/intensity/get'; the reply is stored, not
			// parsed.
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "intensity" + this._Seperator + "get";
		}

		/// <summary>
		/// Returns an empty string when the parameters fit the method; any other method name yields
		/// the unsupported-command message.
		/// </summary>
		public string VerifyCrestronCommand(Object methodName, Object parameters) {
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

		private string HandleDMXLightCommand(string command) {
			String error = string.Empty;
			if (this._ParameterDictionary.Count != 1) {
				error = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID'.";
			} else if (!this._ParameterDictionary.ContainsKey("crestronID")) {
				error = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			return error;
		}
		
		/// <summary>
		/// The count check comes first, so an extra key is reported as a wrong count even when both
		/// required keys are present.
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
