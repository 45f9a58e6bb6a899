namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class AudioMatrix : CrestronInterface
	{		
		public AudioMatrix() 
		{		
			Init();
			_ClassName = typeof(AudioMatrix).Name;
		}	

		/// <summary>
		/// Here the parameters come first and the callback second, the reverse of the power-style
		/// classes.
		/// </summary>
		public void SetCrosspoint(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("inputID") && _ParameterDictionary.ContainsKey("outputID"))
			{				
				string inputID = GetStringFromParameter("inputID");
				string outputID = GetStringFromParameter("outputID");
				
				var command = GenerateSetCrosspointCommand(inputID, outputID);
				ExecuteSetCommand(command);
			}
			else
			{
				// A missing inputID or outputID throws instead of publishing an error, so the
				// callback is never invoked.
				throw GenerateException();
			}
		}
		
		public void UnsetCrosspoint(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("inputID"))
			{				
				var command = GenerateUnsetCrosspointCommand(GetStringFromParameter("inputID"));
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}
		
		public void GetCrosspoint(object parameters, object callback)
		{			
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			// Only outputID is needed, because the query asks what input feeds that output.
			if (_ParameterDictionary.ContainsKey("outputID"))
			{				
				var command = GenerateGetCrosspointCommand(GetStringFromParameter("outputID"));
				ExecuteGetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}
		
		//INTERNAL 		
		private string GenerateSetCrosspointCommand(string inputID, string outputID)
		{
			// IDs are passed as query arguments. For example, "AudioMatrix/crosspoint/set?" +
			// _InputIDTag + "3&" + _OutputIDTag + "5".
			return _ClassName + _Seperator + 
				"crosspoint" + _Seperator +
				"set" + 
				"?" + 
				_InputIDTag + inputID +
				"&" +
				_OutputIDTag + outputID;
		}
		
		private string GenerateGetCrosspointCommand(string outputID)
		{
			return _ClassName + _Seperator + 
				"crosspoint" + _Seperator +
				"get" + 
				"?" + 
				_OutputIDTag + outputID;
		}
		
		/// <summary>
		/// Unsetting is keyed by input only.
		/// </summary>
		private string GenerateUnsetCrosspointCommand(string inputID)
		{
			return _ClassName + _Seperator + 
				"crosspoint" + _Seperator +
				"unset" + 
				"?" + 
				_InputIDTag + inputID;
		}
	}
}
