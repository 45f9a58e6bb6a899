/*
 * Wall wrapper with two get-style queries asking whether a wall is opened or closed. Each query
 * builds a path such as 'DividerWall/<id>/opened/is' and stores the service's answer in the
 * variable named by 'returnValue'. VerifyCrestronCommand must run first to load the parameters.
 */
using UnityEngine;
using System;

namespace Interfaces.Crestron {
	public class DividerWall : CrestronInterface {
		public DividerWall() {
			base.Init();
			this._ClassName = typeof(DividerWall).Name;
		}

		/// <summary>
		/// The answer arrives asynchronously; the callback fires after it is stored or after the
		/// error trigger is published.
		/// </summary>
		public void IsOpened(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateIsCommand("opened", base.GetStringFromParameter("crestronID"));
			this.ExecuteGetCommand(command);
		}
		
		public void IsClosed(object callback, object errorHandlingParameters) {
			base.SetErrorHandlingParameters(errorHandlingParameters);
			base._CallbackMethod = base.ConvertCallback(callback);
			string command = this.GenerateIsCommand("closed", base.GetStringFromParameter("crestronID"));
			this.ExecuteGetCommand(command);
		}

		private string GenerateIsCommand(string state, string identifier) {
			return this._ClassName + this._Seperator + identifier + this._Seperator + state + this._Seperator + "is";
		}

		public string VerifyCrestronCommand(object methodName, object parameters) {
			string command = (String)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);
			
			string error = string.Empty;
			switch (command) {
				case "IsOpened":
				case "IsClosed":
					error = this.HandleGetCommand(command);
					break;
				default:
					error = this.HandleCommandNotKnown(command);
					break;
			}
			return error;
		}

		/// <summary>
		/// A validator, separate from the base class's private request coroutine of the same name;
		/// both queries need exactly 'crestronID' and 'returnValue'.
		/// </summary>
		private string HandleGetCommand(string command) {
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
