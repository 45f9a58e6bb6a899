/*
 * Controls a NetIO power unit, either as a whole or port by port, and reads back the port states.
 * PowerOn, PowerOff, PowerPortOn and PowerPortOff send set commands built as NetIO, the device ID,
 * power, optionally port and its number, then on or off. GetPower instead runs its own HTTP
 * request in a coroutine and writes four per-port values into VariableDatabase before the callback
 * fires. VerifyCrestronCommand is the only method here that assigns _ParameterDictionary, which
 * the action methods read without taking parameters themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DradaTor.Managers;
using UnityEngine;

namespace Interfaces.Crestron
{	
	public class NetIO : CrestronInterface
	{
		public NetIO() 
		{
			Init();
			_ClassName = typeof(NetIO).Name;
		}

		public  void PowerOn(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			string command = GeneratePowerCommand(GetStringFromParameter("crestronID"), "on");
			ExecuteSetCommand (command);
		}
		
		public  void PowerOff(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			string command = GeneratePowerCommand(GetStringFromParameter("crestronID"), "off");
			ExecuteSetCommand (command);
		}

		/// <summary>
		/// The port is read as an integer and inserted as its own segment, so port 2 on device "n1"
		/// gives NetIO, n1, power, port, 2, on.
		/// </summary>
		public  void PowerPortOn(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			var deviceID = GetStringFromParameter("crestronID");
			var portID = GetIntegerFromParameter("port");
			
			string command = GeneratePowerPortCommand(deviceID, portID, "on");
			ExecuteSetCommand (command);
		}
		
		public  void PowerPortOff(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			var deviceID = GetStringFromParameter("crestronID");
			var portID = GetIntegerFromParameter("port");
			
			string command = GeneratePowerPortCommand(deviceID, portID, "off");
			ExecuteSetCommand (command);
		}
		
		/// <summary>
		/// GetPower does not go through ExecuteGetCommand. It hands the command to a coroutine so
		/// that the response is parsed before the callback runs.
		/// </summary>
		public  void GetPower(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			string deviceID = GetStringFromParameter("crestronID");
			
			string command = GeneratePowerCommand(deviceID, "get");
			Coroutiner.Instance.StartNonMonoCoroutine(HandleGetPowerCommand(command));
		}
		
		private IEnumerator HandleGetPowerCommand(string command)
		{
			string request = GenerateFullCommandString(command);
			Debug.Log(request);
			WWW wwwRequest = new WWW (request);
			
			// Yielding the WWW object suspends the coroutine until the request finishes or fails.
			yield return wwwRequest;
			
			// On error, nothing is written to VariableDatabase. The error is logged and an
			// OnErrorTriggerMessage for _ReferingSceneName and _CommandName is published instead.
			if (!string.IsNullOrEmpty (wwwRequest.error)) {
				Debug.LogError (wwwRequest.error);
				var message = new OnErrorTriggerMessage(_ReferingSceneName, _CommandName);
				EventAggregator.Instance.Publish(message);						
			}			
			else {
				SetPortPowerVariables(wwwRequest.text, GetStringFromParameter("crestronID"));
			}
			
			// The callback runs on both the success path and the error path.
			_CallbackMethod();
		}

		/// <summary>
		/// Expects the response text to start with four digit characters, one per port in order.
		/// For example, "1010" stores 1, 0, 1, 0 under crestronID plus "_Port1" through "_Port4".
		/// Text shorter than four characters throws IndexOutOfRangeException, a non-digit character
		/// yields -1 from char.GetNumericValue, and anything after the fourth character is ignored.
		/// </summary>
		private void SetPortPowerVariables(string portPowerDigitString, string crestronID)
		{
			var port1On = (int)char.GetNumericValue(portPowerDigitString[0]);
			var port2On = (int)char.GetNumericValue(portPowerDigitString[1]);
			var port3On = (int)char.GetNumericValue(portPowerDigitString[2]);
			var port4On = (int)char.GetNumericValue(portPowerDigitString[3]);
			
			VariableDatabase.getInstance.SetValue(crestronID + "_Port1", port1On);
			VariableDatabase.getInstance.SetValue(crestronID + "_Port2", port2On);
			VariableDatabase.getInstance.SetValue(crestronID + "_Port3", port3On);
			VariableDatabase.getInstance.SetValue(crestronID + "_Port4", port4On);
		}

		//INTERNAL
		private string GeneratePowerCommand(string deviceID, string command)
		{
			return _ClassName + _Seperator + 
				deviceID + _Seperator +
				"power" + _Seperator +
				command;
		}		

		//INTERNAL
		private string GeneratePowerPortCommand(string crestronID, int portNumber, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator +
				"power" + _Seperator + 
				"port" + _Seperator +				
				portNumber + _Seperator +
				command;
		}

		public string VerifyCrestronCommand(System.Object methodName, System.Object parameters)
		{			
			var commandString = (string)methodName;
			_ParameterDictionary = ConvertParameters(parameters);
			
			var errorString = string.Empty;
			
			switch (commandString)
			{
			case "PowerOn":
			case "PowerOff":
				errorString = VerifyNetIOCommand(commandString);
				break;
			case "PowerPortOn":
			case "PowerPortOff":
				errorString = VerifyPowerPortCommand(commandString);
				break;
			case "GetPower":
				errorString = VerifyGetPowerCommand(commandString);
				break;
			default:
				errorString = HandleCommandNotKnown(commandString);
				break;
			}
			return errorString;
		}

		private string VerifyNetIOCommand(string command)
		{
			var errorString = string.Empty;
			
			// Whole-device power takes exactly one parameter, crestronID, so adding a port key
			// alongside it fails the count check.
			if (_ParameterDictionary.Count != 1)
			{
				errorString = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID'.";
			}
			else if (!_ParameterDictionary.ContainsKey("crestronID"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Port commands need exactly crestronID and port, and only the first failing check is
		/// reported. The port value itself is not range-checked here.
		/// </summary>
		private string VerifyPowerPortCommand(string command)
		{
			var errorString = string.Empty;
			
			if (_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'port'.";
			}
			else if (!_ParameterDictionary.ContainsKey("crestronID"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			else if (!_ParameterDictionary.ContainsKey("port"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'port'.";
			}
			
			return errorString;
		}
		
		/// <summary>
		/// Returns an empty string, the same value the other checks return on success, so GetPower
		/// passes with any set of parameters.
		/// </summary>
		private string VerifyGetPowerCommand(string command)
		{
			return string.Empty;
		}
	}
}
