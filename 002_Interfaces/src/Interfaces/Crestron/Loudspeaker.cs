namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class Loudspeaker : CrestronInterface
	{		
		public Loudspeaker() 
		{		
			Init();
			_ClassName = typeof(Loudspeaker).Name;
		}
		
		public void SetVolume(object parameters, object callback)
		{			
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			// Both keys have to be present before the volume is read and sent.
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
				// This queries mute state by adding "get" after the "on" segment.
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
		private string GeneratePoweringCommand(string crestronID, string command, int volume, string audioDSPInputID)
		{
			// Unlike the other classes, no "&" separates the volume from _AudioDSPInputIDTag, so
			// the two query values run together.
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				command + "?" +
				_VolumeTag + volume.ToString() + 
				_AudioDSPInputIDTag + audioDSPInputID;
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
