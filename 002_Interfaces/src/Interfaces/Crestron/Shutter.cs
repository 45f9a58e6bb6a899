/*
 * Moves a shutter up or down, or stops it, by sending set commands built as Shutter, crestronID,
 * drive and the direction joined by _Seperator. VerifyCrestronCommand converts and stores the
 * parameters and validates the three drive names through VerifyDefaultCommand. The drive methods
 * read crestronID without taking parameters, so that dictionary must be filled before they run.
 */
namespace Interfaces.Crestron
{	
	public class Shutter : CrestronInterface
	{		
		public Shutter() 
		{			
			Init();
			_ClassName = typeof(Shutter).Name;
		}
		
		/// <summary>
		/// The error-handling data and the callback are stored before the command is sent. DriveUp,
		/// DriveDown and DriveStop differ only in the final segment: up, down or stop.
		/// </summary>
		public void DriveUp(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			string command = GenerateDriveCommand(GetStringFromParameter("crestronID"), "up");
			ExecuteSetCommand (command);
		}
		
		public void DriveDown(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			string command = GenerateDriveCommand(GetStringFromParameter("crestronID"), "down");
			ExecuteSetCommand (command);
		}
		
		public void DriveStop(object callback, object errorHandlingParameters)
		{
			SetErrorHandlingParameters(errorHandlingParameters);
			_CallbackMethod = ConvertCallback(callback);
			
			string command = GenerateDriveCommand(GetStringFromParameter("crestronID"), "stop");
			ExecuteSetCommand (command);
		}

		private string GenerateDriveCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"drive" + _Seperator + 
				command;
		}

		private string GenerateTurnCommand(string crestronID, string command)
		{
			return _ClassName + _Seperator + 
				crestronID + _Seperator + 
				"turn" + _Seperator + 
				command;
		}

		/// <summary>
		/// Any name other than DriveUp, DriveDown or DriveStop is reported through
		/// HandleCommandNotKnown, after the parameters have already been stored.
		/// </summary>
		public string VerifyCrestronCommand(System.Object methodName, System.Object parameters)
		{
			var commandString = (string)methodName;
			_ParameterDictionary = ConvertParameters(parameters);
			
			var errorString = string.Empty;
			
			switch (commandString)
			{
			case "DriveUp":
			case "DriveDown":
			case "DriveStop":
				errorString = VerifyDefaultCommand(commandString);
				break;
			default:
				errorString = HandleCommandNotKnown(commandString);
				break;
			}

			return errorString;
		}
	}
}
