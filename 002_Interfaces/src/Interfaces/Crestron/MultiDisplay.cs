/*
 * Drives a multi-display device through command paths made of MultiDisplay, the device ID and
 * action words joined by _Seperator. VerifyCrestronCommand checks a method name against its
 * parameters; it stores the converted parameters in _ParameterDictionary and returns an empty
 * string when they fit, or an error message when they do not. The action methods take no
 * parameters argument, and in this class only VerifyCrestronCommand assigns the dictionary, so the
 * crestronID and presetNumber they read depend on it having been filled beforehand. Each action
 * stores the error-handling data and the callback before anything is sent.
 */
namespace Interfaces.Crestron
{	
	public class MultiDisplay : CrestronInterface
	{
		public MultiDisplay() 
		{
			Init();
			_ClassName = typeof(MultiDisplay).Name;
		}

		/// <summary>
		/// PowerOn and PowerOff differ only in the final segment, "on" or "off", which follows
		/// "power".
		/// </summary>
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
		/// Only preset numbers 1 through 8 are sent. A value such as 0 or 9 sends nothing; instead
		/// it publishes an OnErrorTriggerMessage for _ReferingSceneName and _CommandName and still
		/// invokes the callback, so completion is signalled on both paths.
		/// </summary>
		public  void CallPreset(object callback, object errorHandlingParameters)
		{			
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);

			string deviceID = GetStringFromParameter("crestronID");
			int presetNumber = GetIntegerFromParameter("presetNumber");

			if ((presetNumber >= 1) && (presetNumber <= 8))
			{
				string command = GeneratePresetCommand(deviceID, presetNumber);
				ExecuteSetCommand (command);
			}
			else
			{			
				var message = new OnErrorTriggerMessage(_ReferingSceneName, _CommandName);
				EventAggregator.Instance.Publish(message);
				_CallbackMethod();
			}
		}

		//INTERNAL
		private string GeneratePowerCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				   crestronID + _Seperator + 
				   "power" + _Seperator + 
				   command;
		}		

		private string GenerateStartUpCommand(string crestronID, int presetNumber)
		{
			return _ClassName + _Seperator + 
				crestronID + 
				"startup" + 
				"?" +
				_PresetTag +
				presetNumber;
		}

		private string GenerateShutDownCommand(string crestronID)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"shutdown";
		}

		/// <summary>
		/// For crestronID "md1" and preset 3, the path is MultiDisplay, md1, preset, then _CallTag,
		/// _PresetTag and 3 joined without separators.
		/// </summary>
		private string GeneratePresetCommand(string crestronID, int presetNumber)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"preset" + _Seperator + 
				_CallTag +
				_PresetTag +
				presetNumber;
		}

		/// <summary>
		/// The parameters are converted and stored before the switch, even when the name turns out
		/// to be unknown and goes to HandleCommandNotKnown.
		/// </summary>
		public string VerifyCrestronCommand(System.Object methodName, System.Object parameters)
		{
			var commandString = (string)methodName;
			_ParameterDictionary = ConvertParameters(parameters);
			
			var errorString = string.Empty;
			
			switch (commandString)
			{
			case "PowerOn":
			case "PowerOff":
				errorString = VerifyDefaultCommand(commandString);
				break;
			case "CallPreset":
				errorString = VerifyPresetCommand(commandString);
				break;
			default:
				errorString = HandleCommandNotKnown(commandString);
				break;
			}
			return errorString;
		}
		
		private string HandleStartUpCommand(string command)
		{
			var errorString = string.Empty;
			
			if (_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'presetNumber'.";
			}
			else if (!_ParameterDictionary.ContainsKey("crestronID"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			else if (!_ParameterDictionary.ContainsKey("presetNumber"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'presetNumber'.";
			}
			
			return errorString;
		}
		
		/// <summary>
		/// The checks run in order: exactly two parameters, then crestronID, then presetNumber, and
		/// only the first failure is reported. The 1 to 8 range of presetNumber is enforced later,
		/// in CallPreset, not here.
		/// </summary>
		private string VerifyPresetCommand(string command)
		{
			var errorString = string.Empty;
			
			if (_ParameterDictionary.Count != 2)
			{
				errorString = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'presetNumber'.";
			}
			else if (!_ParameterDictionary.ContainsKey("crestronID"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			else if (!_ParameterDictionary.ContainsKey("presetNumber"))
			{
				errorString = "Command: " + command + " is missing the required parameter: 'presetNumber'.";
			}
			
			return errorString;
		}
	}
}
