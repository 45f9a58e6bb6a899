namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class DiscussionEquipment : CrestronInterface
	{		
		public DiscussionEquipment() 
		{		
			Init();
			_ClassName = typeof(DiscussionEquipment).Name;
		}	
		
		public void SetVolume(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);			
			
			// Both crestronID and volume must be present. The volume value is passed on without
			// any range check.
			if (_ParameterDictionary.ContainsKey("crestronID") && _ParameterDictionary.ContainsKey("volume"))
			{
				string crestronID = GetStringFromParameter("crestronID");
				int volume = GetIntegerFromParameter("volume");
				
				var command = GenerateSetVolumeCommand(crestronID, volume);
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}

		public void GetVolume(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");
				
				var command = GenerateGetVolumeCommand(crestronID);
				ExecuteGetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}

		public void MuteOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateMuteCommand(crestronID, "on");
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}
		
		public void MuteOff(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateMuteCommand(crestronID, "off");
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}

		public void IsMuteOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				// The "on" argument makes this send the same path as MuteOn with "/get" appended,
				// as a query.
				var command = GenerateIsMuteCommand(crestronID, "on");
				ExecuteGetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}		

		//INTERNAL
		private string GenerateSetVolumeCommand(string crestronID, int volume)
		{
			// The volume number follows _SetTag and _ValueTag directly, with no separator.
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"volume" + _Seperator + 
				_SetTag + 
				_ValueTag +
				volume;
		}
		
		private string GenerateMuteCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"mute" + _Seperator +
				command;
		}

		//INTERNAL
		private string GeneratePoweringCommand(string command, string crestronID, int volume, string audioDSPInpudID)
		{
			// This puts the volume and input ID into a query string separated by "&".
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				command + "?" +
				_VolumeTag + volume + 
				"&" +
				_AudioDSPInputIDTag + audioDSPInpudID;
		}

		private string GenerateGetVolumeCommand(string crestronID)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"volume" + _Seperator + 
				"get";
		}	

		private string GenerateIsMuteCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"mute" + _Seperator +
				command + _Seperator + "get";
		}	
	}
}
