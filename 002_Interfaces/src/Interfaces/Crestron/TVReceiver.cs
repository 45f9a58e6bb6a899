/*
 * Turns remote-control requests for a Crestron-controlled TV receiver into text commands and
 * passes them to ExecuteSetCommand. Each public command method works in the same order. It applies
 * the error-handling parameters, stores the converted callback in _CallbackMethod, reads
 * crestronID (and, for Channel, also channelNumber), builds the command string with one of the
 * Generate helpers, then executes it. The callback is kept in a shared field, so a second command
 * started on the same instance replaces it. VerifyCrestronCommand is a separate check that
 * validates a method name and its parameters. It returns an error text, or an empty string when
 * the call is acceptable.
 */
namespace Interfaces.Crestron
{
	public class TVReceiver : CrestronInterface
	{
		public TVReceiver() 
		{
			Init();
			// Set after Init so that "TVReceiver" is the value used as the first segment of every
			// command string built below.
			this._ClassName = typeof(TVReceiver).Name;
		}

		/// <summary>
		/// Tunes to an explicit channel. With crestronID tv1 and channelNumber 12, the command is
		/// TVReceiver, tv1, channel and 12 joined by _Seperator.
		/// </summary>
		public void Channel(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			int channelNumber = this.GetIntegerFromParameter("channelNumber");
			
			string fullCommand = this.GenerateSwitchChannelCommand(crestronID, channelNumber);
			this.ExecuteSetCommand(fullCommand);
		}

		/// <summary>
		/// Relative step sent as the channel group with the word up in place of a number, so no
		/// channel number is computed here.
		/// </summary>
		public void ChannelUp(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateChannelCommand(crestronID, "up");
			this.ExecuteSetCommand(fullCommand);
		}

		/// <summary>
		/// Mirror of ChannelUp; only the final word differs.
		/// </summary>
		public void ChannelDown(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateChannelCommand(crestronID, "down");
			this.ExecuteSetCommand(fullCommand);
		}

		/// <summary>
		/// The four cursor methods differ only in the direction word placed after the cursor
		/// segment.
		/// </summary>
		public void CursorLeft(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateCursorCommand(crestronID, "left");
			this.ExecuteSetCommand(fullCommand);
		}

		public void CursorRight(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateCursorCommand(crestronID, "right");
			this.ExecuteSetCommand(fullCommand);
		}

		public void CursorUp(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateCursorCommand(crestronID, "up");
			this.ExecuteSetCommand(fullCommand);
		}

		public void CursorDown(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateCursorCommand(crestronID, "down");
			this.ExecuteSetCommand(fullCommand);
		}

		/// <summary>
		/// Enter, Back, Menu, EPG, Info and the four colour keys use GenerateDefaultCommand. Their
		/// command has no group segment, just TVReceiver, crestronID and the key word.
		/// </summary>
		public void Enter(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "enter");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Back(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "back");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Menu(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "menu");
			this.ExecuteSetCommand(fullCommand);
		}

		public void EPG(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "epg");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Info(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "info");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Red(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "red");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Yellow(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "yellow");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Green(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "green");
			this.ExecuteSetCommand(fullCommand);
		}

		public void Blue(object callback, object errorHandlingParameters)
		{
			this.SetErrorHandlingParameters(errorHandlingParameters);
			this._CallbackMethod = this.ConvertCallback(callback);
			
			string crestronID = this.GetStringFromParameter("crestronID");
			
			string fullCommand = this.GenerateDefaultCommand(crestronID, "blue");
			this.ExecuteSetCommand(fullCommand);
		}

		/// <summary>
		/// Protected, unlike the other builders, so a derived class can reuse the three-segment
		/// format.
		/// </summary>
		protected string GenerateDefaultCommand(string crestronID, string command)
		{
			return this._ClassName + this._Seperator + crestronID + this._Seperator + command;
		}

		/// <summary>
		/// Four segments. channelNumber is rendered with int.ToString, so 7 becomes "7" with no
		/// padding.
		/// </summary>
		private string GenerateSwitchChannelCommand(string crestronID, int channelNumber)
		{
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "channel" + this._Seperator + channelNumber.ToString();
		}
		
		private string GenerateChannelCommand(string crestronID, string command)
		{
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "channel" + this._Seperator + command;
		}
		
		private string GenerateCursorCommand(string crestronID, string command)
		{
			return this._ClassName + this._Seperator + crestronID + this._Seperator + "cursor" + this._Seperator + command;
		}
		
		/// <summary>
		/// Same three-segment layout as GenerateDefaultCommand.
		/// </summary>
		private string GeneratePoweringCommand(string crestronID, string command)
		{
			return this._ClassName + this._Seperator + crestronID + this._Seperator + command;
		}

		/// <summary>
		/// Validates a call before it is made. The parameters are converted into
		/// _ParameterDictionary, which the Handle helpers then inspect, and the method name chooses
		/// the rule. An empty return value means valid; any other value is the message to report.
		/// </summary>
		public string VerifyCrestronCommand(object methodName, object parameters)
		{
			// A direct cast, so a non-string methodName throws InvalidCastException. A null name
			// falls through to the default case.
			string methodNameAsString = (string)methodName;
			this._ParameterDictionary = this.ConvertParameters(parameters);

			string errorMessage = string.Empty;
			
			switch(methodNameAsString)
			{
			case "ChannelUp":
			case "ChannelDown":
			case "CursorLeft":
			case "CursorRight":
			case "CursorUp":
			case "CursorDown":
			case "Enter":
			case "Back":
			case "Menu":
			case "EPG":
			case "Info":
			case "Red":
			case "Yellow":
			case "Green":
			case "Blue":
				// Every key-style command needs only crestronID, so they all share one check.
				errorMessage = this.HandleShutterCommand(methodNameAsString);
				break;
				
			case "Channel":
				errorMessage = this.HandleChannelCommand(methodNameAsString);
				break;

			default:
				errorMessage = this.HandleCommandNotKnown(methodNameAsString);
				break;
			}
			
			return errorMessage;
		}
		
		/// <summary>
		/// Requires exactly one parameter, named crestronID. The count is tested first, so
		/// {crestronID, extra} fails with the count message even though crestronID is present.
		/// {other} passes the count and fails with the missing-parameter message.
		/// </summary>
		private string HandleShutterCommand(string command)
		{
			string errorMessage = string.Empty;
			
			if(this._ParameterDictionary.Count != 1)
			{
				errorMessage = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID'.";
			}
			else if(!this._ParameterDictionary.ContainsKey("crestronID"))
			{
				errorMessage = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			
			return errorMessage;
		}

		/// <summary>
		/// Requires exactly two parameters, crestronID and channelNumber, checked in that order.
		/// With {crestronID, channel}, the count passes and the channelNumber message is returned.
		/// Only presence is checked here, not whether channelNumber holds a number.
		/// </summary>
		private string HandleChannelCommand(string command)
		{
			string errorMessage = string.Empty;
			
			if(this._ParameterDictionary.Count != 2)
			{
				errorMessage = "Command: " + command + " doesn't have the correct number of parameters. Excepted parameters are: 'crestronID', 'channelNumber'.";
			}
			else if(!this._ParameterDictionary.ContainsKey("crestronID"))
			{
				errorMessage = "Command: " + command + " is missing the required parameter: 'crestronID'.";
			}
			else if(!this._ParameterDictionary.ContainsKey("channelNumber"))
			{
				errorMessage = "Command: " + command + " is missing the required parameter: 'channelNumber'.";
			}

			return errorMessage;
		}
	}
}
