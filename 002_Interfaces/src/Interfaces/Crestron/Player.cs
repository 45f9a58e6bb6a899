namespace Interfaces.Crestron
{	
	/// <summary>
	/// Functions provided to the <see cref="EventDatas.RoomAggregatorComponentEventData"/> and <see cref="RoomClasses.RoomAggregatorComponent"/> classes.
	/// You can add additional functionality by creating more methods with the Cue signature. eg. public void funcName(object parameters, object callback) {}
	/// The signature has two parameters:
	/// 1. parameters - A scene can pass any number of required and optional parameters in this parameter to your registered class.
	/// 2. callback - A method in this scene script is passed and provided to the implementation of this class and used to indicate that the method has completed execution.
	/// </summary>
	public class Player : CrestronInterface
	{		
		public Player() 
		{
			Init();
			_ClassName = typeof(Player).Name;
		}	

		/// <summary>
		/// Requires crestronID and throws without it, so the callback is not invoked.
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
			// The result is the class name, ID and action joined by _Seperator.
			return _ClassName + _Seperator + 
				crestronID + _Seperator + command;
		}	
	}
}
