namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class Display : CrestronInterface
	{		
		public Display() 
		{
			Init();
			_ClassName = typeof(Display).Name;
		}	

		/// <summary>
		/// The result is "Display" + separator + ID + separator + "startup".
		/// </summary>
		public void StartUp(object parameters, object callback)
		{
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");
				
				var command = GeneratePoweringCommand(crestronID, "startup");
				ExecuteSetCommand(command);
			}
			else
			{
				// Without crestronID this throws, and the callback is not called.
				throw GenerateException();
			}
		}

		public void ShutDown(object parameters, object callback)
		{	
			_CallbackMethod = ConvertCallback(callback);
			_ParameterDictionary = ConvertParameters(parameters);
			
			if (_ParameterDictionary.ContainsKey("crestronID"))
			{
				string crestronID = GetStringFromParameter("crestronID");
				
				var command = GeneratePoweringCommand(crestronID, "shutdown");
				ExecuteSetCommand(command);
			}
			else
			{
				throw GenerateException();
			}
		}

		//INTERNAL
		private string GeneratePoweringCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + command;
		}		
	}
}
