/*
 * Microphone control for scenes. Each public method saves the callback and the converted
 * parameters into inherited fields, then checks that the keys it needs are present. It builds a
 * command path from _ClassName, the crestronID and action words joined by _Seperator, and passes
 * it to ExecuteSetCommand for changes or to ExecuteGetCommand for reads. When a key is missing,
 * the method throws the exception from GenerateException and sends nothing. Because the callback
 * and parameters live in shared fields, each call replaces those left by the previous call on the
 * same instance.
 */
namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class Microphone : CrestronInterface
	{		
		public Microphone() 
		{		
			Init();
			// _ClassName is assigned after Init() and becomes the first segment of every command
			// path built below.
			_ClassName = typeof(Microphone).Name;
		}
		
		/// <summary>
		/// Both crestronID and volume must be present, and volume is read as an integer. For
		/// crestronID "m1" and volume 40, the path is Microphone, m1, volume, then _SetTag and
		/// _ValueTag followed directly by 40.
		/// </summary>
		public void SetVolume(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			// The key checks run before any value is read, so a call without both keys throws
			// rather than sending a partial command.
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

		/// <summary>
		/// Only crestronID is required, and any extra keys in the parameters are ignored. The read
		/// goes through ExecuteGetCommand rather than ExecuteSetCommand.
		/// </summary>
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

		/// <summary>
		/// MuteOn and MuteOff share GenerateMuteCommand and differ only in the last segment, "on"
		/// or "off", after "mute".
		/// </summary>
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

		/// <summary>
		/// IsMuteOn always queries the "on" state: its path ends in mute, on, get, and no query for
		/// "off" is built.
		/// </summary>
		public void IsMuteOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateIsMuteCommand(crestronID, "on");
				ExecuteGetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}
		
		/// <summary>
		/// SetClipOn and SetHandOn share GenerateMicrophoneCommand and differ only in the type
		/// segment, "clipOn" or "handOn", which is followed by "set".
		/// </summary>
		public void SetClipOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateMicrophoneCommand(crestronID, "clipOn");
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}

		public void SetHandOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateMicrophoneCommand(crestronID, "handOn");
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}
		
		/// <summary>
		/// IsClipOn queries only the "clipOn" type, mirroring the path SetClipOn sends but ending
		/// in "get" instead of "set".
		/// </summary>
		public void IsClipOn(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");				
				var command = GenerateIsMicrophoneInCommand(crestronID, "clipOn");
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
			// The volume is appended with its default integer-to-string conversion, so a negative
			// value keeps its minus sign. No range check happens here.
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
		
		private string GenerateMicrophoneCommand(string crestronID, string microphoneType)  
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				microphoneType + _Seperator + 
				"set";
		}		

		//INTERNAL
		private string GeneratePoweringCommand(string command, string crestronID, int volume, string audioDSPInputID)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				command + "?" +
				_VolumeTag + volume.ToString() + 
				"&" +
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

		/// <summary>
		/// For crestronID "m1" and type "clipOn", this gives Microphone, m1, clipOn and get joined
		/// by _Seperator, with no query string.
		/// </summary>
		private string GenerateIsMicrophoneInCommand(string crestronID, string microphoneType)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				microphoneType + _Seperator + "get";
		}
	}
}
