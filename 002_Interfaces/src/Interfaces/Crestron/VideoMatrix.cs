namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class VideoMatrix : CrestronInterface
	{
		public VideoMatrix() 
		{
			Init();
			_ClassName = typeof(VideoMatrix).Name;
		}	

		public void SetCrosspoint(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			// Both IDs are required. Otherwise the method throws and the callback is not invoked.
			if (_ParameterDictionary.ContainsKey("inputID") && _ParameterDictionary.ContainsKey("outputID"))
			{				
				string inputID = GetStringFromParameter("inputID");
				string outputID = GetStringFromParameter("outputID");
				
				var command = GenerateSetCrosspointCommand(inputID, outputID);
				ExecuteSetCommand(command);
			}
			else
			{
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
			// For example, "VideoMatrix/crosspoint/set?" + _InputIDTag + "2&" + _OutputIDTag + "4"
			// when "/" is the separator.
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
